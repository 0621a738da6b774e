/*
 * Holds one scored result as sex code, syumoku code, rank, class number and point number, taken
 * from the primary constructor and read back only through the Get methods.
 */
namespace ResultSupport {
    public class RaceDetail(short sexCode, short syumokuCode, short rank, short classNo, short pointNo) {
        private short _sexCode = sexCode;
        private short _syumokuCode = syumokuCode;
        private short _rank = rank;
        private short _classNo = classNo;
        private short _pointNo = pointNo;

        public short GetRank() => _rank;

        public short GetSyumokuCode() => _syumokuCode;

        public short GetSexCode() => _sexCode;

        public short GetClassNo() => _classNo;

        public short GetPointNo() => _pointNo;
    }
}
