-- The empty save template: every table and column that SaveData reads and writes (SaveData.cs, SaveRecords.cs, Account.cs).
-- Times are text in DateTime.ToString() form, "0" meaning none; lists are comma-separated text.
-- Code, CodeHebe and CodeNew are made by the game itself (CREATE TABLE IF NOT EXISTS) on gift-code channels.
-- Build: sqlite3 savedata.db < savedata.sql
PRAGMA page_size = 1024;
CREATE TABLE Account(Coin INTEGER, Diamond INTEGER, AccountLV INTEGER, Power INTEGER, PowerRecoverTime TEXT,
    AutoSaveTime TEXT, PowerRecoverBeginTime TEXT, LoginDate TEXT, NickName TEXT, UID TEXT, FreeMopUpCount INTEGER,
    Team TEXT, Rank TEXT, Guide TEXT, GuideStep TEXT, Action TEXT, IsAIBattling INTEGER, cdk_uid TEXT, AccountID TEXT,
    HighestRank INTEGER, SaveUnlock INTEGER, MaxHistoryFightPower INTEGER, MysteryShopUpdate INTEGER,
    RankShopUpdate INTEGER, SaveID INTEGER, SaveAccount TEXT, OldSaveID INTEGER DEFAULT 0);
CREATE TABLE Hero(ID INTEGER, Lv INTEGER, Star INTEGER, Equip INTEGER, FixedEquipLv TEXT, FixedEquipStar TEXT);
CREATE TABLE SpecialHero(ID INTEGER, Step INTEGER, Lv INTEGER, IsOn INTEGER);
CREATE TABLE Equip(ID INTEGER, Lv INTEGER, Star INTEGER, Host INTEGER DEFAULT 0);
CREATE TABLE Metiarial(ID INTEGER, Count INTEGER);
CREATE TABLE EquipPiece(ID INTEGER, Count INTEGER);
CREATE TABLE HeroPiece(ID INTEGER, Count INTEGER);
CREATE TABLE Chest(ID INTEGER, Count INTEGER);
CREATE TABLE Train(ID INTEGER, HeroID INTEGER, TrainTime TEXT, TargetLv INTEGER, MonsterID INTEGER);
CREATE TABLE Mapscene(ID INTEGER, BoxRewardStat INTEGER);
CREATE TABLE Level(ID INTEGER, Star INTEGER, ChallengeTimes INTEGER DEFAULT 0);
CREATE TABLE DailyLevel(ID INTEGER, Star INTEGER);
CREATE TABLE DailyScene(ID INTEGER, ChallengeTimes INTEGER);
CREATE TABLE RankShop(ID INTEGER, InfoID INTEGER, ItemID INTEGER, Count INTEGER, Buy INTEGER);
CREATE TABLE Mystery(ID INTEGER, InfoID INTEGER, ItemID INTEGER, Count INTEGER, Buy INTEGER);
-- No row until the home base is built; RobTimes stays NULL until it is first set (read with IsNULL).
CREATE TABLE Country(Lv INTEGER, Exp INTEGER, CoinMineGetTime TEXT, CoinMineMemory REAL, PowerMineGetTime TEXT,
    PowerMineMemory REAL, HasDiamondMission INTEGER, BoxIndex INTEGER DEFAULT 0, RobTimes INTEGER, LastAiFightTime TEXT,
    CityRefreshTime TEXT, CityRefreshMineTime TEXT, DataInitTime TEXT);
CREATE TABLE CountryMission(ID INTEGER, HeroId TEXT, BeginTime TEXT, HadGet INTEGER, Inde INTEGER);
CREATE TABLE CountryFight(ID INTEGER, PlayerId INTEGER, City INTEGER, Lv INTEGER, Exp INTEGER, Coin REAL, Power REAL,
    Bad INTEGER, StrengthLv INTEGER, CoinGetTime TEXT, PowerGetTime TEXT);
CREATE TABLE CountrySpecialFight(ID INTEGER, SpecialId INTEGER, SpecialCity INTEGER, Bad INTEGER);
CREATE TABLE CountryFightRecord(ID INTEGER, PlayerId INTEGER, RecordType INTEGER, FightTime TEXT, RobbedCoin INTEGER,
    RobbedPower INTEGER);
CREATE TABLE LuckDraw(ID INTEGER, InfoId INTEGER, Stat TEXT);
CREATE TABLE DailyTaskProgress(ActiveCount INTEGER, ArenaFight INTEGER, ArenaVictory INTEGER, CountryVictory INTEGER,
    MysteryBuyTimes INTEGER, SpecialHeroUpLvTimes INTEGER, TrainTimes INTEGER, CountryMissionSuccessTimes INTEGER,
    CountryMissionSendTimes INTEGER, TreasureTimes INTEGER, PubTimes INTEGER, BattleMopUpTimes INTEGER,
    RankShopBuyTimes INTEGER, ChallengeDiffOnce TEXT, GodEquipUpLvTimes INTEGER, EquipUpLvTimes INTEGER,
    DrawBoxStat1 INTEGER, DrawBoxStat2 INTEGER, DrawBoxStat3 INTEGER);
CREATE TABLE DailyTasks(ID INTEGER, State INTEGER, BeginTime TEXT);
CREATE TABLE PayStrList(OrderIDStr TEXT, PropID TEXT, Count INTEGER);

-- The one Account row that the UPDATEs without WHERE change. A new save then adds stamina (GameManager.MaxPower),
-- 10 free sweeps, heroes 601 and 602 in the team, the shops and the Action values itself. Rank "1,0" is the lowest
-- rank with no star (HighestRank 1: no rank reward is due yet); Guide and GuideStep hold 10 zero steps (tutorial not
-- started: guide[0] = 0 starts it); UID, AccountID, cdk_uid and SaveAccount "0" mean none yet.
INSERT INTO Account VALUES(0, 0, 1, 0, '0', '0', '0', '0', '', '0', 0, '0,0,0,0,0,0', '1,0',
    '0,0,0,0,0,0,0,0,0,0', '0,0,0,0,0,0,0,0,0,0',
    '{"pay":0,"nopayday":0,"sendherocount":0,"sendherodate":0,"sendherotoday":0,"heroID":0,"canshow":1,"playdays":0,"drawLuck":0}',
    0, '0', '0', 1, 0, 0, 0, 0, 0, '0', 0);
-- The one DailyTaskProgress row: nothing done today; ChallengeDiffOnce has 5 entries.
INSERT INTO DailyTaskProgress VALUES(0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '0,0,0,0,0', 0, 0, 0, 0, 0);
