-- Schema of the result system's tables (the columns the program reads) and one sample meet.
-- Times in ゴール are 8 characters wide, right aligned ('   31.85', ' 1:02.34'), so text order is time order.
CREATE TABLE 大会設定 (大会番号 SMALLINT NOT NULL, 大会名１ NVARCHAR(60), 大会名２ NVARCHAR(60), 大会名１英字 NVARCHAR(60),
 大会名２英字 NVARCHAR(60), 開催地 NVARCHAR(30), 開催地英字 NVARCHAR(30), 会場 NVARCHAR(30), 会場英字 NVARCHAR(30),
 始期間 NVARCHAR(10), 終期間 NVARCHAR(10), 備考 NVARCHAR(60), プール SMALLINT, タッチ板 SMALLINT, 使用水路予選 SMALLINT,
 使用水路準決勝 SMALLINT, 使用水路タイム決勝 SMALLINT, 使用水路決勝 SMALLINT, 組内最少人数 SMALLINT, 選手使用所属 SMALLINT,
 選手エントリーチェック SMALLINT, 大会名印刷 BIT, 備考欄 BIT, プールコンディション BIT, 新記録上段 SMALLINT, 新記録中段 SMALLINT,
 新記録下段 SMALLINT, 団体名 SMALLINT, 学校 SMALLINT, ラップ SMALLINT, 印刷用競技番号 BIT, 新記録上段カナ NVARCHAR(10),
 新記録中段カナ NVARCHAR(10), 新記録下段カナ NVARCHAR(10), 即時公認 BIT, 班組方法 SMALLINT, 班組優先順 SMALLINT,
 班組組内優先 SMALLINT, 班組開始組 SMALLINT, 班組平均化 BIT, 班組複数クラス BIT, 班組複数クラス優先順 SMALLINT,
 スタートリスト印刷 BIT, 使用番号 SMALLINT, ポイント対象 SMALLINT, ポイント性別 SMALLINT, ポイント競技 SMALLINT,
 ポイント同順位 SMALLINT, ポイント有効桁数 SMALLINT, ポイントクラス混在 SMALLINT, ポイントリレー BIT, 資格級基準 SMALLINT,
 大会コード NVARCHAR(10), 年齢別標準記録判定 BIT, 標準記録判定単位 SMALLINT, ゼロコース使用 BIT, FINAポイント使用 BIT,
 基準日 NVARCHAR(10), 身障者モード BIT, WJ対象新記録番号 SMALLINT, WJ年齢基準日 NVARCHAR(10), WJ男子開始年齢 SMALLINT,
 WJ男子終了年齢 SMALLINT, WJ女子開始年齢 SMALLINT, WJ女子終了年齢 SMALLINT, 所属結合表示 BIT, 決勝補欠1 SMALLINT,
 決勝補欠2 SMALLINT, ポイント優先順１ SMALLINT, ポイント優先順２ SMALLINT, ポイント優先順３ SMALLINT, ポイント優先順４ SMALLINT,
 ポイント優先順５ SMALLINT, ポイント優先順６ SMALLINT, ポイント優先順７ SMALLINT, ポイント優先順８ SMALLINT,
 ポイント優先順９ SMALLINT, ポイント優先順１０ SMALLINT, ラップ差対象新記録 SMALLINT, 泳力検定使用 BIT,
 特殊泳力級１ NVARCHAR(10), 特殊泳力級２ NVARCHAR(10), 特殊泳力級３ NVARCHAR(10));
CREATE TABLE プログラム (大会番号 SMALLINT NOT NULL, 競技番号 SMALLINT NOT NULL, 表示用競技番号 SMALLINT, 組数 SMALLINT,
 種目コード SMALLINT, 距離コード SMALLINT, クラス番号 SMALLINT, 性別コード SMALLINT, 予決コード SMALLINT, 日付 NVARCHAR(10),
 時間 NVARCHAR(5), ポイント設定番号 SMALLINT, 予選競技番号 SMALLINT, ポイント計算 BIT, 競技面 SMALLINT, 午前午後 SMALLINT,
 進行フラグ SMALLINT, 備考 NVARCHAR(60));
CREATE TABLE クラス (大会番号 SMALLINT NOT NULL, クラス番号 SMALLINT NOT NULL, クラス名称 NVARCHAR(20));
CREATE TABLE 記録 (大会番号 SMALLINT NOT NULL, 競技番号 SMALLINT NOT NULL, 組 SMALLINT NOT NULL, 水路 SMALLINT NOT NULL,
 事由入力ステータス SMALLINT, ゴール NVARCHAR(8), 中間記録 NVARCHAR(8), 選手番号 SMALLINT, 第１泳者 SMALLINT, 第２泳者 SMALLINT,
 第３泳者 SMALLINT, 第４泳者 SMALLINT, 新記録印刷マーク NVARCHAR(10), 新記録電光マーク NVARCHAR(10), 棄権印刷マーク NVARCHAR(10),
 棄権電光マーク NVARCHAR(10), 中間新記録マーク NVARCHAR(10), エントリータイム NVARCHAR(8), 予選タイム NVARCHAR(8), 失格泳者 SMALLINT,
 引継タイム１ NVARCHAR(8), 引継タイム２ NVARCHAR(8), 引継タイム３ NVARCHAR(8), 新記録判定クラス SMALLINT, 標準記録判定クラス SMALLINT,
 予備 NVARCHAR(10), リアクション NVARCHAR(5), 引継ぎ１ NVARCHAR(5), 引継ぎ２ NVARCHAR(5), 引継ぎ３ NVARCHAR(5), ラップカウント SMALLINT,
 資格級 NVARCHAR(10), 事由表示 SMALLINT, 事由予備 NVARCHAR(10), 標準１ NVARCHAR(10), 標準２ NVARCHAR(10), 標準３ NVARCHAR(10),
 標準４ NVARCHAR(10), 標準５ NVARCHAR(10), 中間標準１ NVARCHAR(10), 中間標準２ NVARCHAR(10), 中間標準３ NVARCHAR(10),
 中間標準４ NVARCHAR(10), 中間標準５ NVARCHAR(10), オープン SMALLINT, FINAポイント NVARCHAR(10), 中間新記録電光マーク NVARCHAR(10),
 第一泳者新記録判定クラス SMALLINT, 第一泳者標準記録判定クラス SMALLINT, 泳力級 NVARCHAR(10));
CREATE TABLE 選手 (大会番号 SMALLINT NOT NULL, 選手番号 SMALLINT NOT NULL, 性別コード SMALLINT, 氏名 NVARCHAR(20),
 氏名カナ NVARCHAR(30), 氏名英字 NVARCHAR(40), 国籍 NVARCHAR(10), 所属番号１ SMALLINT, 所属番号２ SMALLINT, 所属番号３ SMALLINT,
 所属名称１ NVARCHAR(30), 所属名称２ NVARCHAR(30), 所属名称３ NVARCHAR(30), 所属名称１カナ NVARCHAR(30), 所属名称２カナ NVARCHAR(30),
 所属名称３カナ NVARCHAR(30), 所属名称１英字 NVARCHAR(40), 所属名称２英字 NVARCHAR(40), 所属名称３英字 NVARCHAR(40),
 所属名称１正式 NVARCHAR(40), 所属名称２正式 NVARCHAR(40), 所属名称３正式 NVARCHAR(40), 主所属 SMALLINT, 学校コード SMALLINT,
 学年 SMALLINT, 生年月日 NVARCHAR(10), 団体番号 SMALLINT, 日水連コード NVARCHAR(10), 加盟団体番号 SMALLINT,
 新日水連コード NVARCHAR(12), 登録団体 NVARCHAR(10), WJ対象 BIT NOT NULL DEFAULT 0);
CREATE TABLE リレーチーム (大会番号 SMALLINT NOT NULL, チーム番号 SMALLINT NOT NULL, チーム名 NVARCHAR(30), 所属番号 SMALLINT);
CREATE TABLE 所属 (大会番号 SMALLINT NOT NULL, 所属番号 SMALLINT NOT NULL, 所属名 NVARCHAR(30), 所属名カナ NVARCHAR(30),
 所属名正式 NVARCHAR(40), 登録団体 NVARCHAR(10));
CREATE TABLE ポイント設定 (大会番号 SMALLINT NOT NULL, ポイント設定番号 SMALLINT NOT NULL, ポイント設定名称 NVARCHAR(20),
 １位ポイント REAL, ２位ポイント REAL, ３位ポイント REAL, ４位ポイント REAL, ５位ポイント REAL, ６位ポイント REAL, ７位ポイント REAL,
 ８位ポイント REAL, ９位ポイント REAL, １０位ポイント REAL, １１位ポイント REAL, １２位ポイント REAL, １３位ポイント REAL,
 １４位ポイント REAL, １５位ポイント REAL, １６位ポイント REAL, １７位ポイント REAL, １８位ポイント REAL, １９位ポイント REAL,
 ２０位ポイント REAL);

INSERT INTO 大会設定 (大会番号, 大会名１, 大会名２, 開催地, 会場, 始期間, 終期間, プール, タッチ板, 大会コード, 基準日,
 ポイント同順位, ポイントリレー, 泳力検定使用) VALUES
 (1, '第1回 みなと市民水泳競技大会', '兼 みなと市長杯', 'みなと市', 'みなと市総合プール', '2026/07/20', '2026/07/21', 1, 1,
 '2026001', '2026/04/01', 1, 1, 0);
INSERT INTO クラス VALUES (1, 1, '小学生'), (1, 2, '一般');
INSERT INTO 所属 VALUES (1, 1, 'みなとSC', 'ミナトエスシー', 'みなとスイミングクラブ', '13001'),
 (1, 2, 'さくらSS', 'サクラエスエス', NULL, '13002'), (1, 3, '青葉クラブ', 'アオバクラブ', NULL, '14001');
INSERT INTO ポイント設定 (大会番号, ポイント設定番号, ポイント設定名称, １位ポイント, ２位ポイント, ３位ポイント, ４位ポイント,
 ５位ポイント, ６位ポイント, ７位ポイント, ８位ポイント, ９位ポイント, １０位ポイント, １１位ポイント, １２位ポイント, １３位ポイント,
 １４位ポイント, １５位ポイント, １６位ポイント, １７位ポイント, １８位ポイント, １９位ポイント, ２０位ポイント)
 VALUES (1, 1, '8位まで', 9, 7, 6, 5, 4, 3, 2, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
-- 種目コード 1 自由形 3 平泳ぎ 6 リレー 7 メドレーリレー; 距離コード 2 50m 4 100m (relay 4 4x50m); 予決コード 1 予選 3 決勝 5 タイム決勝
INSERT INTO プログラム (大会番号, 競技番号, 表示用競技番号, 組数, 種目コード, 距離コード, クラス番号, 性別コード, 予決コード,
 日付, 時間, ポイント設定番号, 予選競技番号, ポイント計算) VALUES
 (1, 1, 1, 2, 1, 2, 1, 1, 5, '2026/07/20', '09:30', 1, NULL, 1),
 (1, 2, 2, 1, 3, 2, 1, 2, 5, '2026/07/20', '09:50', 1, NULL, 1),
 (1, 3, 3, 1, 1, 4, 2, 1, 1, '2026/07/20', '10:10', NULL, NULL, 0),
 (1, 4, 4, 1, 1, 4, 2, 1, 3, '2026/07/21', '14:00', 1, 3, 1),
 (1, 5, 5, 1, 6, 4, 1, 1, 5, '2026/07/21', '14:20', 1, NULL, 1),
 (1, 6, 6, 1, 7, 4, 1, 2, 5, '2026/07/21', '14:40', 1, NULL, 1);
INSERT INTO 選手 (大会番号, 選手番号, 性別コード, 氏名, 氏名カナ, 所属番号１, 所属名称１, 所属名称１カナ, 学校コード, 学年,
 生年月日, 新日水連コード, 登録団体, WJ対象) VALUES
 (1, 1, 1, '山田 太郎', 'ヤマダ タロウ', 1, 'みなとSC', 'ミナトエスシー', 1, 6, '2014/05/10', '1300100001', '13001', 0),
 (1, 2, 1, '佐藤 健太', 'サトウ ケンタ', 1, 'みなとSC', 'ミナトエスシー', 1, 5, '2015/08/02', '1300100002', '13001', 0),
 (1, 3, 1, '鈴木 大輝', 'スズキ ダイキ', 1, 'みなとSC', 'ミナトエスシー', 1, 6, '2014/11/23', '1300100003', '13001', 0),
 (1, 4, 1, '高橋 翔', 'タカハシ ショウ', 1, 'みなとSC', 'ミナトエスシー', 1, 4, '2016/06/15', '1300100004', '13001', 0),
 (1, 5, 1, '田中 誠', 'タナカ マコト', 2, 'さくらSS', 'サクラエスエス', 1, 6, '2014/04/28', '1300200005', '13002', 0),
 (1, 6, 1, '伊藤 悠真', 'イトウ ユウマ', 2, 'さくらSS', 'サクラエスエス', 1, 5, '2015/12/01', '1300200006', '13002', 0),
 (1, 7, 1, '渡辺 拓海', 'ワタナベ タクミ', 2, 'さくらSS', 'サクラエスエス', 1, 5, '2015/09/09', '1300200007', '13002', 0),
 (1, 8, 1, '中村 蓮', 'ナカムラ レン', 2, 'さくらSS', 'サクラエスエス', 1, 4, '2016/07/30', '1300200008', '13002', 0),
 (1, 9, 2, '加藤 花子', 'カトウ ハナコ', 2, 'さくらSS', 'サクラエスエス', 1, 6, '2014/06/06', '1300200009', '13002', 0),
 (1, 10, 2, '吉田 さくら', 'ヨシダ サクラ', 2, 'さくらSS', 'サクラエスエス', 1, 5, '2015/04/03', '1300200010', '13002', 0),
 (1, 11, 2, '山本 美咲', 'ヤマモト ミサキ', 2, 'さくらSS', 'サクラエスエス', 1, 6, '2014/10/18', '1300200011', '13002', 0),
 (1, 12, 2, '松本 結衣', 'マツモト ユイ', 2, 'さくらSS', 'サクラエスエス', 1, 4, '2016/02/14', '1300200012', '13002', 0),
 (1, 13, 2, '井上 葵', 'イノウエ アオイ', 3, '青葉クラブ', 'アオバクラブ', 1, 6, '2014/08/21', '1400100013', '14001', 0),
 (1, 14, 2, '木村 陽菜', 'キムラ ヒナ', 3, '青葉クラブ', 'アオバクラブ', 1, 5, '2015/05/05', '1400100014', '14001', 0),
 (1, 15, 2, '林 凛', 'ハヤシ リン', 3, '青葉クラブ', 'アオバクラブ', 1, 5, '2015/11/11', '1400100015', '14001', 0),
 (1, 16, 2, '清水 芽衣', 'シミズ メイ', 3, '青葉クラブ', 'アオバクラブ', 1, 4, '2016/03/27', '1400100016', '14001', 0),
 (1, 17, 1, '森 健一', 'モリ ケンイチ', 3, '青葉クラブ', 'アオバクラブ', 4, 2, '2005/07/07', '1400100017', '14001', 1),
 (1, 18, 1, '池田 隼人', 'イケダ ハヤト', 1, 'みなとSC', 'ミナトエスシー', 3, 3, '2008/09/14', '1300100018', '13001', 1),
 (1, 19, 1, '橋本 大和', 'ハシモト ヤマト', 2, 'さくらSS', 'サクラエスエス', 0, 0, '1998/01/20', '1300200019', '13002', 0);
INSERT INTO リレーチーム VALUES (1, 101, 'みなとSC', 1), (1, 102, 'さくらSS', 2), (1, 103, 'さくらSS', 2), (1, 104, '青葉クラブ', 3);
INSERT INTO 記録 (大会番号, 競技番号, 組, 水路, 事由入力ステータス, ゴール, 中間記録, 選手番号, 第１泳者, 第２泳者, 第３泳者,
 第４泳者, 新記録印刷マーク, 棄権印刷マーク, 予選タイム, 新記録判定クラス, オープン) VALUES
 (1, 1, 1, 3, 0, '   36.02', NULL, 4, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 0),
 (1, 1, 1, 4, 0, '   34.10', NULL, 2, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 0),
 (1, 1, 1, 5, 0, '   35.20', NULL, 7, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 0),
 (1, 1, 1, 6, 0, '   37.45', NULL, 8, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 0),
 (1, 1, 2, 3, 0, '   33.48', NULL, 3, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 0),
 (1, 1, 2, 4, 0, '   31.85', NULL, 1, NULL, NULL, NULL, NULL, '大会新', NULL, NULL, 1, 0),
 (1, 1, 2, 5, 0, '   32.60', NULL, 5, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 0),
 (1, 1, 2, 6, 0, '   35.20', NULL, 6, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 0),
 (1, 1, 2, 7, 0, '   27.90', NULL, 19, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 2, 0),
 (1, 2, 1, 1, 0, '   45.31', NULL, 12, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 0),
 (1, 2, 1, 2, 0, '   43.77', NULL, 10, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 0),
 (1, 2, 1, 3, 0, '   42.05', NULL, 9, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 0),
 (1, 2, 1, 4, 0, '   41.36', NULL, 13, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 0),
 (1, 2, 1, 5, 0, '   42.90', NULL, 11, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 0),
 (1, 2, 1, 6, 1, '', NULL, 15, NULL, NULL, NULL, NULL, NULL, '失格', NULL, 1, 0),
 (1, 2, 1, 7, 0, '   44.18', NULL, 14, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 0),
 (1, 2, 1, 8, 0, '   40.99', NULL, 16, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 1),
 (1, 3, 1, 3, 0, ' 1:01.22', '   29.40', 19, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 2, 0),
 (1, 3, 1, 4, 0, '   58.47', '   28.10', 17, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 2, 0),
 (1, 3, 1, 5, 0, ' 1:00.03', '   28.95', 18, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 2, 0),
 (1, 4, 1, 3, 0, ' 1:00.80', '   29.11', 18, NULL, NULL, NULL, NULL, NULL, NULL, ' 1:00.03', 2, 0),
 (1, 4, 1, 4, 0, '   57.96', '   27.88', 17, NULL, NULL, NULL, NULL, '大会新', NULL, '   58.47', 2, 0),
 (1, 4, 1, 5, 0, ' 1:00.55', '   29.02', 19, NULL, NULL, NULL, NULL, NULL, NULL, ' 1:01.22', 2, 0),
 (1, 5, 1, 4, 0, ' 2:18.40', '   33.10', 101, 1, 2, 3, 4, NULL, NULL, NULL, 1, 0),
 (1, 5, 1, 5, 0, ' 2:21.07', '   32.95', 102, 5, 6, 7, 8, NULL, NULL, NULL, 1, 0),
 (1, 6, 1, 4, 0, ' 2:44.63', '   41.20', 103, 9, 10, 11, 12, NULL, NULL, NULL, 1, 0),
 (1, 6, 1, 5, 0, ' 2:42.18', '   40.75', 104, 13, 14, 15, 16, '大会新', NULL, NULL, 1, 0);
