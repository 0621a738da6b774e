/*
 * Collects scored results for one group, identified by 登録団体 and its names, and totals them on
 * request. AddRaceDetail appends RaceDetail entries. The query methods filter the list by sex code
 * and class number, where 0 means no filter, then either sum points looked up through
 * ResultUtilities.UsagePoints or count entries. Each query rescans the whole list, so it reflects
 * every detail added before the call.
 */
namespace ResultSupport {
    public class PointData(string 登録団体, string 所属名, string 所属名正式) {
        public string 登録団体 { get; private set; } = 登録団体;
        public string 所属名 { get; private set; } = 所属名;
        public string 所属名正式 { get; private set; } = 所属名正式;
        public int RelayX2 { get; set; }
        public int RelayCount { get; set; }

        private readonly List<RaceDetail> _raceDetails = new();

        public void AddRaceDetail(short sexCode, short syumokuCode, short rank, short classNo, short pointNo) {
            _raceDetails.Add(new RaceDetail(sexCode, syumokuCode, rank, classNo, pointNo));
        }

        /// <summary>
        /// With sexCode 0 and classNo 2, only the class filter applies, so class-2 details of every
        /// sex are summed.
        /// </summary>
        public int GetPoint(int sexCode, int classNo) {
            int point = 0;
            var q = _raceDetails.AsEnumerable();
            if (sexCode != 0) q = q.Where(rd => rd.GetSexCode() == sexCode);
            if (classNo != 0) q = q.Where(rd => rd.GetClassNo() == classNo);
            foreach (var rd in q) {
                // The detail's point number selects a point table. A null entry adds nothing;
                // otherwise the points for the detail's rank are added.
                UsagePoint usagePoint = ResultUtilities.UsagePoints[rd.GetPointNo()];
                if (usagePoint != null)
                    point += usagePoint.getPointOfRank(rd.GetRank());
            }
            return point;
        }

        public int GetRelayPoint(int sexCode, int classNo) {
            int point = 0;
            var q = _raceDetails.AsEnumerable();
            // Only syumoku codes above 5 count here, the same split GetPrizeCount uses.
            q = q.Where(rd => rd.GetSyumokuCode() > 5);
            if (sexCode != 0) q = q.Where(rd => rd.GetSexCode() == sexCode);
            if (classNo != 0) q = q.Where(rd => rd.GetClassNo() == classNo);
            foreach (var rd in q) {
                UsagePoint usagePoint = ResultUtilities.UsagePoints[rd.GetPointNo()];
                if (usagePoint != null)
                    point += usagePoint.getPointOfRank(rd.GetRank());
            }
            return point;
        }

        public int GetPrizeCount(int sexCode, int classNo) {
            int count = 0;
            var q = _raceDetails.AsEnumerable();
            if (sexCode != 0) q = q.Where(rd => rd.GetSexCode() == sexCode);
            if (classNo != 0) q = q.Where(rd => rd.GetClassNo() == classNo);
            foreach (var rd in q) {
                // Codes below 6 count 1 each and the others count ResultUtilities.RelayCount. With
                // RelayCount 4, two code-1 details and one code-6 detail give 2 + 4 = 6.
                if (rd.GetSyumokuCode() < 6) count++;
                else count += ResultUtilities.RelayCount;
            }
            return count;
        }

        public int GetCountOfN(int sexCode, int classNo, int rank) {
            var q = _raceDetails.AsEnumerable();
            if (sexCode != 0) q = q.Where(rd => rd.GetSexCode() == sexCode);
            if (classNo != 0) q = q.Where(rd => rd.GetClassNo() == classNo);
            return q.Count(rd => rd.GetRank() == rank);
        }
    }
}
