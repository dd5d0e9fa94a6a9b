/*
 * Keeps the player's whole save in memory as an Account, an optional country record, daily-task
 * progress and one list per table, and mirrors changes into a local SQLite file. Init copies a
 * bundled template database to a writable path when needed, moves an older file, and adds a
 * missing column. LoadSaveData then reads every table, and a brand-new save is seeded afterwards.
 * Most mutators change memory first and write only when NeedSaveLocal allows, opening and closing
 * the shared connection around their statements. GetAllSaveData and GetJsonByName export JSON,
 * RestoreSave writes such JSON back and reloads, and GetSaveFromNet builds a separate preview
 * instance.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Instances are plain objects that hold nothing useful until Init or RestoreSave fills them.
/// Inside the class some lookups go through GameManager.savedata rather than this, so those calls
/// read whichever instance GameManager holds.
/// </summary>
public class SaveData
{
    /// <summary>
    /// Replaced by a fresh Account at the start of every LoadSaveData. References to the old object
    /// held elsewhere stop seeing updates after a reload or a RestoreSave.
    /// </summary>
    public Account account = new Account();
    /// <summary>
    /// LoadSaveData sets this to null and creates it only when the Country row has Lv above zero.
    /// UpdateCountryBox and the mine helpers check for null. AddCountryExp, IsRobEnemySlightly,
    /// BeAttackNextDay and CountryBeRobbedByAI dereference it directly, so the country record must
    /// exist before they are called.
    /// </summary>
    public CountrySave countrysave = null;

    /// <summary>
    /// Owned heroes with one entry per id. Every lookup is a linear scan by id. AddHeroSaveById
    /// logs a warning instead of adding a second entry for an id that is already present.
    /// </summary>
    public List<HeroSave> herolist = new List<HeroSave>();
    /// <summary>
    /// Special heroes as read from the SpecialHero table. AddSpecialHero appends without looking
    /// for an existing id, so the caller decides whether another one may be added.
    /// </summary>
    public List<SpecialHeroSave> specialherolist = new List<SpecialHeroSave>();
    /// <summary>
    /// Training slots keyed by slot id. A heroid of 0 marks an empty slot, and traintime holds the
    /// start time as text.
    /// </summary>
    public List<TrainSave> trainsaves = new List<TrainSave>();

    /// <summary>
    /// Normal map scenes, rebuilt from local config by InitMapSceneData after each load. Each entry
    /// holds references to the LevelSave objects in levelsaves, not copies of them.
    /// </summary>
    public List<MapSceneSave> mapscenesaves = new List<MapSceneSave>();
    /// <summary>
    /// Daily scenes, whose ids are above 1000. LoadSaveData builds them from config, and they share
    /// their LevelSave objects with dailylevelsaves.
    /// </summary>
    public List<MapSceneSave> dailyscenesaves = new List<MapSceneSave>();
    /// <summary>
    /// Holds one entry per configured normal level, pre-filled with zero stars. GetLevelSave
    /// therefore finds every configured level even when the Level table has no row for it.
    /// </summary>
    public List<LevelSave> levelsaves = new List<LevelSave>();
    /// <summary>
    /// Daily levels, whose ids are above 1000. GetLevelSave and GetMapSceneSave send any id above
    /// 1000 to the daily lists and every other id to the normal ones.
    /// </summary>
    public List<LevelSave> dailylevelsaves = new List<LevelSave>();
    public List<EquipSave> equiplist = new List<EquipSave>();
    public List<MaterialSave> materialsaves = new List<MaterialSave>();
    public List<EquipPieceSave> equippiecesaves = new List<EquipPieceSave>();
    public List<HeroPieceSave> heropiecesaves = new List<HeroPieceSave>();
    /// <summary>
    /// Chests by id, each with a count. UseChest subtracts without checking the count, so callers
    /// check it first.
    /// </summary>
    public List<ChestSave> chestsaves = new List<ChestSave>();
    /// <summary>
    /// Both shop lists hold one ShopSave per slot, with slot ids starting at 1. UpdateRankShop and
    /// UpdateMysteryShop replace the whole list object unless they are told to write only the
    /// database.
    /// </summary>
    public List<ShopSave> rankshopsaves = new List<ShopSave>();
    public List<ShopSave> mysterysaves = new List<ShopSave>();

    /// <summary>
    /// One reward state per configured map scene. LoadSaveData and InitMapSceneData address it by
    /// position id - 1, which requires scene ids to run 1, 2, 3 and so on in config order.
    /// </summary>
    public List<MapSceneRewardStat> mapScenerewardstats = new List<MapSceneRewardStat>();
    public List<CountryMissionSave> countrymissionsaves = new List<CountryMissionSave>();
    public List<CountryFightSave> countryfightsaves = new List<CountryFightSave>();
    public List<CountrySpecialFightSave> countryspecialfightsaves = new List<CountrySpecialFightSave>();
    /// <summary>
    /// Fight reports. AddCountryFightRecord assigns their ids and keeps at most 20 of them by
    /// deleting the lowest id.
    /// </summary>
    public List<CountryFightRecordSave> countryfightrecordsaves = new List<CountryFightRecordSave>();

    public List<LuckDrawSave> luckdrawsaves = new List<LuckDrawSave>();

    /// <summary>
    /// Single-row progress record. LoadSaveData does not replace this object; it copies the row's
    /// values into it and appends the ChallengeDiffOnce entries to the existing challengediffonce
    /// list.
    /// </summary>
    public DailyTaskProgress dailytaskprogress = new DailyTaskProgress();
    public List<DailyTaskSave> dailytasksaves = new List<DailyTaskSave>();

    /// <summary>
    /// Payment orders waiting to be handled. The methods that touch this list write the PayStrList
    /// table directly, without asking NeedSaveLocal.
    /// </summary>
    public List<paystrInfo> paystrList = new List<paystrInfo>();

    /// <summary>
    /// Next scene and next level to play. Both start at 1 and Init resets them to 1.
    /// RefreshLevelRecord overwrites them only when GetNextLevel returns a positive level id.
    /// </summary>
    public int NewMapSceneID = 1;
    public int NewLevelID = 1;
    /// <summary>
    /// Optional root for the save folder, set from outside before Init. When it is non-empty,
    /// LiveDatabasePath and the folder creation use it instead of Application.persistentDataPath.
    /// </summary>
    public string persistendatapath = string.Empty;
    /// <summary>
    /// One connection object shared by every method. Most operations open it on saveData just
    /// before their statements and close it right after. LoadSaveData works only on a connection
    /// that the caller has already opened.
    /// </summary>
    private SQLiteDB db = new SQLiteDB();
    /// <summary>
    /// Full path of the live database file, set by Init from LiveDatabasePath. Every open call uses
    /// this path, so Init must run before any other method that touches the database.
    /// </summary>
    private string saveData = string.Empty;


    /**
     * 初始化或者读取存档
     * @param newdata 是否是新数据
     * */
    public void Init(bool newdata)
    {
        // Reset so that RefreshLevelRecord leaves the player at scene 1, level 1 when no normal
        // level has stars yet, instead of keeping values from an earlier load.
        NewMapSceneID = NewLevelID = 1;

        // Reads the template database shipped in streaming assets through a blocking WWW request.
        // The bytes are written out further down only when a new save file is needed.
        byte[] databytes = DatabaseData(BundleDatePath("savedata.db"));
        // The live path is stored in saveData at once, because the column check and LoadSaveData
        // below both open the database through that field.
        string tempsavedata = LiveDatabasePath("savedata.db");
        saveData = tempsavedata;
        Debug.Log(tempsavedata);
        Debug.Log("persitendatapath" + persistendatapath + " unitypersitendatapath"+ Application.persistentDataPath);

        //如果已经存在老存档 同时unity和插件的minecachepath不一致
        if (File.Exists(Application.persistentDataPath + "/sgry/savedata.db") && persistendatapath != Application.persistentDataPath)
        {
            // With an empty persistendatapath the two paths differ only because the field is
            // unset. LiveDatabasePath then already points at Unity's path, so nothing is moved.
            if (persistendatapath != string.Empty)
            {
                string olddatapath = Application.persistentDataPath + "/sgry/savedata.db";
                // File.Move does not create missing folders, so the target folder is created
                // first. CreateDirectory does nothing when the folder already exists.
                DirectoryInfo directoryInfo = Directory.CreateDirectory(persistendatapath + "/sgry/");
                Debug.Log("有老存档 移动到正确目录");
                try
                {
                    // File.Move throws when the target file already exists or the source cannot be
                    // moved. The exception is only logged, so the old file stays where it is and
                    // an existing target is left untouched.
                    File.Move(olddatapath, tempsavedata);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
                finally
                {
                    // This log sits in finally, so it appears whether or not the move threw.
                    Debug.Log("移动成功");
                }
            }
        }
        else
        {
            // Reached when there is no old file under Unity's path, or when the two paths already
            // match.
            Debug.Log("没有老存档");
        }

        //判断savedata是否存在  不存在则从安装目录中复制文件
        bool isnewdata = false;

        // A null result means the template could not be read. In that case no file is copied, and
        // the code carries on with whatever live file exists.
        if (databytes != null)
        {
            // The template replaces the live file when none exists or when the caller asks for new
            // data. With newdata true, an existing save is overwritten.
            if (!File.Exists(tempsavedata) || newdata)
            {
                isnewdata = true;
                DirectoryInfo directoryInfo = null;
                // The folder must exist before FileStream can create the file inside it. The
                // choice of root follows the same rule as LiveDatabasePath.
                if (persistendatapath != string.Empty)
                {
                    directoryInfo = Directory.CreateDirectory(persistendatapath + "/sgry/");
                }
                else
                {
                    directoryInfo = Directory.CreateDirectory(Application.persistentDataPath + "/sgry/");
                }
                try
                {
                    // FileMode.Create truncates an existing file, so the result is the whole
                    // template and no bytes of the old file remain. A write failure is only
                    // logged.
                    using (FileStream sw = new FileStream(tempsavedata, FileMode.Create, FileAccess.ReadWrite))
                    {
                        sw.Write(databytes, 0, databytes.Length);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
            }
        }

        bool isUpdateFromOldData = false;
        // Schema upgrade: the OldSaveID column is added when this check fails. The check also
        // returns false when the Account table has no row, because it needs a row to come back.
        if (!isContainsColumnInTheSaveData("Account", "OldSaveID"))
        {
            CreatNewColumnToSaveData("Account", "OldSaveID", "INTEGER");
            // Remembered so that the current SaveID can be copied into the new column once the
            // account has been loaded.
            isUpdateFromOldData = true;
        }

        // LoadSaveData does not open the connection itself, so it is wrapped here in Open and
        // Close.
        db.Open(saveData);
        LoadSaveData();
        db.Close();

        if (isUpdateFromOldData)
        {
            // Only a positive save id is carried over. SetOldSaveID stores it in memory, and in
            // the new column when NeedSaveLocal allows.
            if (account.saveid > 0)
            {
                Debug.Log("检测到老存档id:" + account.saveid);
                SetOldSaveID(account.saveid);
            }
        }

        //如果上次关闭游戏时正在AI大战
        if (account.isAIBattling == 1)
        {
            MinusRankStar();
        }
        // The flag is cleared in memory and written even outside the normal network mode, because
        // passing newsavedata true bypasses NeedSaveLocal.
        SetAIBattling(false, true, false);

        // Seeding of a fresh save. Every call passes newsavedata true, so the rows are written
        // locally whatever the network mode.
        if (isnewdata)
        {
            // Fills each shop only when its loaded list is empty, and inserts rows rather than
            // updating them.
            InitShopData(false);
            SetFreeMopUpCount(10, true, false);

            // The two starting heroes get one star each and are placed in the team by SetHeroOn.
            // With the fill order 2, 5, 1, 3, 4, 6 and an empty team, hero 601 lands in slot 2 and
            // hero 602 in slot 5, giving Team "0,601,0,0,602,0".
            AddHeroSaveById(601, true, 1, true);
            AddHeroSaveById(602, true, 1, true);

            // AddPower adds MaxPower on top of the power value that came with the template; it
            // does not set power to MaxPower.
            AddPower(GameManager.GetInstance().MaxPower, true, false);

            // Account.Action keeps these counters as one JSON object. The helpers further down
            // read keys such as pay, nopayday, playdays and drawLuck with int.Parse, so every key
            // created here must stay present.
            LitJson.JsonData jd = new LitJson.JsonData();
            jd["pay"] = 0;//充值金额数
            jd["nopayday"] = 0;//未充值的天数
            jd["sendherocount"] = 0;//赠送武将计数
            jd["sendherodate"] = 0;//赠送武将日期
            jd["sendherotoday"] = 0;//赠送武将当天计数
            jd["heroID"] = 0;//赠送武将ID
            jd["canshow"] = 1;//赠送武将界面显示开关
            jd["playdays"] = 0;//玩的天数
            jd["drawLuck"] = 0;//是否可以抽取好运抽奖1可用0不可用
            SetAction(jd.ToJson(),true,false);
            
        }
        // The gift-code tables are created and filled only when the platform config asks for local
        // codes.
        if (PlatformConfig.isLocalGiftCode())
        {
            LoadCodeToSaveData();
        }
    }

    /// <summary>
    /// Overwrites the live file with the template and then writes a mix of values into it, without
    /// reloading. The action JSON and the two starting heroes come from the seed. Power, free
    /// mop-up count and the AI flag are written from the current in-memory values, because those
    /// calls pass onlydb true.
    /// </summary>
    public void ResetSavedataDB()
    {
        // The uid is captured before the file is replaced and written back at the end with SetUID,
        // so the fresh database keeps the player's identity.
        string olduid = account.uid;
        Debug.Log(olduid);

        byte[] databytes = DatabaseData(BundleDatePath("savedata.db"));
        Debug.Log("需要写入的数据" + databytes.Length);
        // The file is written to the path LiveDatabasePath gives now, while the later statements
        // open saveData from Init. The two match as long as persistendatapath has not changed
        // since Init.
        string tempsavedata = LiveDatabasePath("savedata.db");

        DirectoryInfo directoryInfo = null;
        if (persistendatapath != string.Empty)
        {
            directoryInfo = Directory.CreateDirectory(persistendatapath + "/sgry/");
        }
        else
        {
            directoryInfo = Directory.CreateDirectory(Application.persistentDataPath + "/sgry/");
        }
        try
        {
            // FileMode.Create truncates the old save, so no rows survive from it.
            using (FileStream sw = new FileStream(tempsavedata, FileMode.Create, FileAccess.ReadWrite))
            {
                sw.Write(databytes, 0, databytes.Length);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
        // SetOldSaveID goes through NeedSaveLocal, so outside the normal network mode this value
        // is not written to the new file.
        if (account.saveid > 0)
        {
            Debug.Log("检测到老存档id:" + account.saveid);
            SetOldSaveID(account.saveid);
        }

        //如果上次关闭游戏时正在AI大战
        if (account.isAIBattling == 1)
        {
            // MinusRankStar changes the rank in memory as well as in the file.
            MinusRankStar();
        }
        // With onlydb true the in-memory flag is left alone and its current value is written. A
        // flag of 1 therefore stays 1 both in memory and in the new file.
        SetAIBattling(false, true, true);

        // Shop rows are inserted only for shops whose in-memory list is empty. Passing onlydb true
        // keeps those lists unchanged.
        InitShopData(true);
        // Writes the current freemopupcount rather than 10, because onlydb true skips the
        // assignment.
        SetFreeMopUpCount(10, true, true);

        // The hero list and team are swapped for empty ones, so AddHeroSaveById inserts rows for
        // heroes 601 and 602 and SetHeroOn writes a team holding only those two. With the order 2,
        // 5, 1, 3, 4, 6 the file gets Team "0,601,0,0,602,0". The originals are then put back, so
        // memory still shows the player's heroes and team.
        List<HeroSave> heroes = herolist;
        List<int> team = account.teamlist;
        herolist = new List<HeroSave>();
        account.teamlist = new List<int> { 0, 0, 0, 0, 0, 0 };
        AddHeroSaveById(601, true, 1, true);
        AddHeroSaveById(602, true, 1, true);
        herolist = heroes;
        account.teamlist = team;

        // onlydb true skips the addition, so Power in the file equals the in-memory power, not
        // MaxPower.
        AddPower(GameManager.GetInstance().MaxPower, true, true);

        LitJson.JsonData jd = new LitJson.JsonData();
        jd["pay"] = 0;//充值金额数
        jd["nopayday"] = 0;//未充值的天数
        jd["sendherocount"] = 0;//赠送武将计数
        jd["sendherodate"] = 0;//赠送武将日期
        jd["sendherotoday"] = 0;//赠送武将当天计数
        jd["heroID"] = 0;//赠送武将ID
        jd["canshow"] = 1;//赠送武将界面显示开关
        jd["playdays"] = 0;//玩的天数
        jd["drawLuck"] = 0;//是否可以抽取好运抽奖
        // Unlike most seed calls here, this one writes the seed JSON to the file, but onlydb true
        // leaves account.action unchanged in memory.
        SetAction(jd.ToJson(), true, true);

        // SetUID writes whatever the network mode.
        SetUID(olduid);
    }

    /*
     * 加载数据
     * */
    void LoadSaveData()
    {
        //初始化savedata数据
        this.account = new Account();
        // All state is emptied before reading, so a reload such as the one at the end of
        // RestoreSave does not mix old and new rows. The lists are cleared in place, so outside
        // references to these list objects see them emptied and then refilled.
        this.countrysave = null;
        this.herolist.Clear();
        this.specialherolist.Clear();
        this.trainsaves.Clear();
        this.mapscenesaves.Clear();
        this.dailyscenesaves.Clear();
        this.levelsaves.Clear();
        this.dailylevelsaves.Clear();
        this.equiplist.Clear();
        this.materialsaves.Clear();
        this.equippiecesaves.Clear();
        this.heropiecesaves.Clear();
        this.chestsaves.Clear();
        this.rankshopsaves.Clear();
        this.mysterysaves.Clear();

        this.mapScenerewardstats.Clear();
        this.countrymissionsaves.Clear();
        this.countryfightsaves.Clear();
        this.countryspecialfightsaves.Clear();
        this.countryfightrecordsaves.Clear();

        this.luckdrawsaves.Clear();

        this.dailytasksaves.Clear();

        this.paystrList.Clear();
        /*
         * 读取玩家数据
         * */
        SQLiteQuery query = new SQLiteQuery(db, "SELECT * FROM Account");
        // Only the first Account row is read; the table is treated as holding a single row.
        if (query.Step())
        {
            this.account.coin = query.GetInteger("Coin");
            this.account.diamond = query.GetInteger("Diamond");
            this.account.accountlv = query.GetInteger("AccountLV");
            this.account.power = query.GetInteger("Power");
            string prts = query.GetString("PowerRecoverTime");
            // "0" is the stored marker for an unset time and becomes DateTime.MinValue. Any other
            // text is parsed with DateTime.Parse in the current culture, to match the
            // DateTime.ToString used when these times are written.
            if (prts == "0")
                this.account.powerRecoverTime = DateTime.MinValue;
            else
                this.account.powerRecoverTime = DateTime.Parse(prts);
            string asts = query.GetString("AutoSaveTime");
            if (asts.Equals("0"))
                this.account.autoSaveTime = DateTime.MinValue;
            else
                this.account.autoSaveTime = DateTime.Parse(asts);
            string prbts = query.GetString("PowerRecoverBeginTime");
            if (prbts == "0")
                this.account.powerRecoverBeginTime = DateTime.MinValue;
            else
                this.account.powerRecoverBeginTime = DateTime.Parse(prbts);
            // LoginDate stays as text here; Login parses it later with TryParse.
            this.account.logindate = query.GetString("LoginDate");
            this.account.nickname = query.GetString("NickName");
            this.account.uid = query.GetString("UID");
            this.account.freemopupcount = query.GetInteger("FreeMopUpCount");

            // Team is a comma list of hero ids, one per slot, with 0 for an empty slot, and at
            // most six entries are read. Example: "0,601,0,0,602,0" gives the slots
            // [0,601,0,0,602,0]. A non-numeric entry makes int.Parse throw, which aborts the whole
            // load.
            string teamstr = query.GetString("Team");
            string[] teamstrs = teamstr.Split(',');
            for (int i = 0; i < teamstrs.Length; i++)
            {
                if (i > 5)
                    break;
                this.account.teamlist.Add(int.Parse(teamstrs[i]));
            }

            // Rank is stored as "rank,star", so "3,2" gives rank 3 with 2 stars. Both parts must
            // be present.
            string rankstr = query.GetString("Rank");
            teamstrs = rankstr.Split(',');
            this.account.rank = int.Parse(teamstrs[0]);
            this.account.rankstar = int.Parse(teamstrs[1]);

            // Guide and GuideStep are comma lists indexed by guide number. SetGuide and
            // SetGuideStep overwrite one position and write the whole list back.
            string guidestr = query.GetString("Guide");
            string[] guidestrs = guidestr.Split(',');
            for (int i = 0; i < guidestrs.Length; i++)
            {
                this.account.guide.Add(int.Parse(guidestrs[i]));
            }

            string guideStepstr = query.GetString("GuideStep");
            string[] guideStepstrs = guideStepstr.Split(',');
            for (int i = 0; i < guideStepstrs.Length; i++)
            {
                this.account.guidestep.Add(int.Parse(guideStepstrs[i]));
            }

            // Action is kept as raw JSON text and parsed again each time a helper reads a key from
            // it.
            this.account.action = query.GetString("Action");
            UnityEngine.Debug.Log(this.account.action);
            this.account.isAIBattling = query.GetInteger("IsAIBattling");
            this.account.cdk_uid = query.GetString("cdk_uid");
            this.account.AccountID = query.GetString("AccountID");
            this.account.highestRank = query.GetInteger("HighestRank");
            this.account.saveUnlock = query.GetInteger("SaveUnlock");
            this.account.MaxHistoryFightPower = query.GetInteger("MaxHistoryFightPower");
            this.account.mysteryShopUpdate = query.GetInteger("MysteryShopUpdate");
            this.account.rankShopUpdate = query.GetInteger("RankShopUpdate");
            this.account.saveid = query.GetInteger("SaveID");
            this.account.saveaccount = query.GetString("SaveAccount");
            // This column exists only after the upgrade step in Init has added it.
            this.account.oldsaveid = query.GetInteger("OldSaveID");
            
            // Shows the save button's red dot when saving has been unlocked, that is when
            // SaveUnlock is 1.
            MainMenu.GetInstance().saveRedPoint = this.account.saveUnlock == 1;
        }
        query.Release();

        /*
         * 读取英雄数据
         * */
        query = new SQLiteQuery(db, "SELECT * FROM Hero");
        // One HeroSave per Hero row. The two fixed-equipment columns are comma lists, normally
        // with six entries as written by AddHeroSaveById.
        while (query.Step())
        {
            HeroSave hs = new HeroSave();
            hs.id = query.GetInteger("ID");
            hs.lv = query.GetInteger("Lv");
            hs.star = query.GetInteger("Star");
            hs.equip = query.GetInteger("Equip");
            string fixedequiplvliststr = query.GetString("FixedEquipLv");
            string[] stemps = fixedequiplvliststr.Split(',');
            for (int i = 0; i < stemps.Length; i++)
            {
                hs.fixedequiplvlist.Add(int.Parse(stemps[i]));
            }
            string fixedequipsteplists = query.GetString("FixedEquipStar");
            string[] stempss = fixedequipsteplists.Split(',');
            for (int i = 0; i < stempss.Length; i++)
            {
                hs.fixedequipsteplist.Add(int.Parse(stempss[i]));
            }
            this.herolist.Add(hs);
        }
        query.Release();

        /*
         * 读取特殊武将数据
         * */
        query = new SQLiteQuery(db, "SELECT * FROM SpecialHero");
        // IsOn is stored as 1 or 0 and turned into a bool here.
        while (query.Step())
        {
            SpecialHeroSave shs = new SpecialHeroSave();
            shs.id = query.GetInteger("ID");
            shs.step = query.GetInteger("Step");
            shs.lv = query.GetInteger("Lv");
            shs.on = query.GetInteger("IsOn") == 1;
            this.specialherolist.Add(shs);
        }
        query.Release();

        /*
            * 读取装备数据
            * */
        query = new SQLiteQuery(db, "SELECT * FROM Equip Order By ID");
        // The rows come ordered by ID, so equiplist is sorted and GetEquipSaveByHero returns the
        // lowest-id item worn by a hero.
        while (query.Step())
        {
            EquipSave es = new EquipSave();
            es.id = query.GetInteger("ID");
            es.lv = query.GetInteger("Lv");
            es.star = query.GetInteger("Star");
            es.host = query.GetInteger("Host");
            this.equiplist.Add(es);
        }
        query.Release();


        /*
         * 读取材料数据
         * */
        query = new SQLiteQuery(db, "SELECT * FROM Metiarial Order By ID");
        // "Metiarial" is the table's actual name. Every material write and the JSON export key use
        // the same spelling.
        while (query.Step())
        {
            MaterialSave ms = new MaterialSave();
            ms.id = query.GetInteger("ID");
            ms.count = query.GetInteger("Count");
            this.materialsaves.Add(ms);
        }
        query.Release();

        /*
          * 读取装备碎片数据
          * */
        query = new SQLiteQuery(db, "SELECT * FROM EquipPiece Order By ID");
        while (query.Step())
        {
            EquipPieceSave eps = new EquipPieceSave();
            eps.id = query.GetInteger("ID");
            eps.count = query.GetInteger("Count");
            this.equippiecesaves.Add(eps);
        }
        query.Release();
        /*
          * 读取武将碎片数据
          * */
        query = new SQLiteQuery(db, "SELECT * FROM HeroPiece Order By ID");
        while (query.Step())
        {
            HeroPieceSave ps = new HeroPieceSave();
            ps.id = query.GetInteger("ID");
            ps.count = query.GetInteger("Count");
            this.heropiecesaves.Add(ps);
        }
        query.Release();

        /*
         * 读取训练营数据
         * */
        query = new SQLiteQuery(db, "SELECT * FROM Train");
        while (query.Step())
        {
            TrainSave ts = new TrainSave();
            ts.id = query.GetInteger("ID");
            ts.heroid = query.GetInteger("HeroID");
            // traintime is kept as text; the value "0" marks an idle slot after SetTrainOver.
            ts.traintime = query.GetString("TrainTime");
            ts.targetlv = query.GetInteger("TargetLv");
            this.trainsaves.Add(ts);
        }
        query.Release();

        /*
         * 读取mapscene 已经领取的宝箱
         * */
        query = new SQLiteQuery(db, "SELECT * FROM Mapscene");
        // Every configured scene first gets a state of 0, and the rows in Mapscene then overwrite
        // by position id - 1. Example: a row with ID 3 and BoxRewardStat 2 sets the third entry to
        // 2. A row whose id is beyond the configured count would index past the end of the list.
        for (int i = 0; i < GameManager.localdata.mapscenes.Count; i++)
        {
            MapSceneRewardStat mss = new MapSceneRewardStat();
            mss.id = GameManager.localdata.mapscenes[i].id;
            mss.BoxRewardStat = 0;
            this.mapScenerewardstats.Add(mss);
        }
        while (query.Step())
        {
            int id = query.GetInteger("ID");
            int boxstate = query.GetInteger("BoxRewardStat");
            this.mapScenerewardstats[id - 1].BoxRewardStat = boxstate;
        }
        query.Release();

        /*
         * 读取略关卡数据
         * */
        query = new SQLiteQuery(db, "SELECT * FROM Level");
        // Every configured level is pre-created with zero stars and zero challenges, so levels
        // without a row still exist in memory.
        for (int i = 0; i < GameManager.localdata.levellist.Count; i++)
        {
            LevelSave ls = new LevelSave();
            ls.id = GameManager.localdata.levellist[i].id;
            ls.star = 0;
            ls.challengeTimes = 0;
            this.levelsaves.Add(ls);
        }
        while (query.Step())
        {
            int id = query.GetInteger("ID");
            int star = query.GetInteger("Star");
            int ctimes = query.GetInteger("ChallengeTimes");
            // A row is applied only when its id lies between the first configured level and the
            // number of configured levels. This matches the config when level ids run 1..N.
            // Example: with 120 levels starting at 1, a row with ID 121 is ignored.
            if (id >= GameManager.localdata.levellist[0].id && id <= GameManager.localdata.levellist.Count)
            {
                LevelSave ls = this.GetLevelSave(id);
                ls.star = star;
                ls.challengeTimes = ctimes;
            }
        }
        query.Release();

        /*
        * 读取DailyLevel数据
        * */
        query = new SQLiteQuery(db, "SELECT * FROM DailyLevel");
        // Daily levels are pre-created with zero stars before their rows are applied.
        for (int i = 0; i < GameManager.localdata.dailylevellist.Count; i++)
        {
            LevelSave ls = new LevelSave();
            ls.id = GameManager.localdata.dailylevellist[i].id;
            ls.star = 0;
            this.dailylevelsaves.Add(ls);
        }
        while (query.Step())
        {
            int id = query.GetInteger("ID");
            int star = query.GetInteger("Star");
            // Rows below the first configured daily id are skipped. The rest go through
            // GetLevelSave, which sends ids above 1000 to dailylevelsaves.
            if (id >= GameManager.localdata.dailylevellist[0].id)
            {
                LevelSave ls = this.GetLevelSave(id);
                ls.star = star;
            }
        }
        query.Release();

        /*
         * 读取宝箱数据
         * */
        query = new SQLiteQuery(db, "SELECT * FROM Chest");
        while (query.Step())
        {
            ChestSave cs = new ChestSave();
            cs.id = query.GetInteger("ID");
            cs.count = query.GetInteger("Count");
            this.chestsaves.Add(cs);
        }
        query.Release();
        /*
         * 读取Dailyscene
         * */
        query = new SQLiteQuery(db, "SELECT * FROM DailyScene");
        // Each daily scene collects the LevelSave objects of its levels from dailylevelsaves, so
        // this block must run after the DailyLevel table has been read. Because the objects are
        // shared, scene data and level star data stay in step.
        for (int i = 0; i < GameManager.localdata.dailymapscenes.Count; i++)
        {
            MapSceneSave ms = new MapSceneSave();
            ms.id = GameManager.localdata.dailymapscenes[i].id;
            ms.challengeTimes = 0;
            for (int j = 0; j < ms.GetInfo().LevelIds.Count; j++)
            {
                LevelSave lle = this.GetLevelSave(ms.GetInfo().LevelIds[j]);
                ms.levelsavelist.Add(lle);
            }
            this.dailyscenesaves.Add(ms);
        }
        while (query.Step())
        {
            int id = query.GetInteger("ID");
            int ctimes = query.GetInteger("ChallengeTimes");

            // Only ids from the first configured daily scene upward are applied, and
            // GetMapSceneSave looks them up in dailyscenesaves.
            if (id >= GameManager.localdata.dailymapscenes[0].id)
            {
                MapSceneSave mse = this.GetMapSceneSave(id);
                mse.challengeTimes = ctimes;
            }
        }
        query.Release();
        /*
         * 读取段位商店
         * */
        query = new SQLiteQuery(db, "SELECT * FROM RankShop");
        // A Buy value of 0 means the slot can still be bought; SetRankItemBuy stores 1.
        while (query.Step())
        {
            ShopSave ss = new ShopSave();
            ss.id = query.GetInteger("ID");
            ss.infoID = query.GetInteger("InfoID");
            ss.itemID = query.GetInteger("ItemID");
            ss.count = query.GetInteger("Count");
            int b = query.GetInteger("Buy");
            ss.canbuy = (b == 0);
            this.rankshopsaves.Add(ss);
        }
        query.Release();
        /*
         * 读神秘商店数据
         * */
        query = new SQLiteQuery(db, "SELECT * FROM Mystery");
        while (query.Step())
        {
            ShopSave ss = new ShopSave();
            ss.id = query.GetInteger("ID");
            ss.infoID = query.GetInteger("InfoID");
            ss.itemID = query.GetInteger("ItemID");
            ss.count = query.GetInteger("Count");
            int b = query.GetInteger("Buy");
            ss.canbuy = (b == 0);
            this.mysterysaves.Add(ss);
        }
        query.Release();
        /*
         * 读取主公府数据
         * */
        query = new SQLiteQuery(db, "SELECT * FROM Country");
        // A missing row or an Lv of 0 leaves countrysave null, which the rest of the class treats
        // as the country feature not yet started.
        if (query.Step())
        {
            int lv = query.GetInteger("Lv");
            if (lv > 0)
            {
                this.countrysave = new CountrySave();
                this.countrysave.lv = lv;
                this.countrysave.exp = query.GetInteger("Exp");
                this.countrysave.coinMineGetTime = query.GetString("CoinMineGetTime");
                this.countrysave.coinMemory = (float)query.GetDouble("CoinMineMemory");
                this.countrysave.powerMineGetTime = query.GetString("PowerMineGetTime");
                this.countrysave.powerMemory = (float)query.GetDouble("PowerMineMemory");
                this.countrysave.hasDiamondMission = query.GetInteger("HasDiamondMission");
                this.countrysave.boxIndex = query.GetInteger("BoxIndex");
                // RobTimes can be NULL in the row, and then the default from CountrySave is kept.
                if (!query.IsNULL("RobTimes"))
                {
                    this.countrysave.robTimes = query.GetInteger("RobTimes");
                }

                // Here both empty text and "0" mean unset, which leaves the CountrySave default.
                string lastAiFightTimeStr = query.GetString("LastAiFightTime");
                if (lastAiFightTimeStr != string.Empty && lastAiFightTimeStr != "0")
                {
                    this.countrysave.lastAiFightTime = DateTime.Parse(lastAiFightTimeStr);
                }
                string cityRefreshTimeStr = query.GetString("CityRefreshTime");
                if (cityRefreshTimeStr != string.Empty && cityRefreshTimeStr != "0")
                {
                    this.countrysave.cityRefreshTime = DateTime.Parse(cityRefreshTimeStr);
                }
                string cityRefreshMineTimeStr = query.GetString("CityRefreshMineTime");
                if (cityRefreshMineTimeStr != string.Empty && cityRefreshMineTimeStr != "0")
                {
                    this.countrysave.cityRefreshMineTime = DateTime.Parse(cityRefreshMineTimeStr);
                }
                string dataInitTimeStr = query.GetString("DataInitTime");
                if (dataInitTimeStr != string.Empty && dataInitTimeStr != "0")
                {
                    this.countrysave.dataInitTime = DateTime.Parse(dataInitTimeStr);
                }
            }
        }
        query.Release();
        /*
         * 读取任务
         * */
        query = new SQLiteQuery(db, "SELECT * FROM CountryMission Order By Inde");
        // Missions are read in Inde order. HeroId is a comma list such as "601,602", or "0" when
        // no hero is assigned, which gives an empty list.
        while (query.Step())
        {
            CountryMissionSave cms = new CountryMissionSave();
            cms.id = query.GetInteger("ID");
            string heroid = query.GetString("HeroId");
            cms.heroIdList = new System.Collections.Generic.List<int>();
            if (heroid != string.Empty && heroid != "0")
            {
                string[] ids = heroid.Split(',');
                for (int i = 0; i < ids.Length; i++)
                {
                    if (i < cms.heroIdList.Count)
                        cms.heroIdList[i] = int.Parse(ids[i]);
                    else
                        cms.heroIdList.Add(int.Parse(ids[i]));
                }
            }
            string begintime = query.GetString("BeginTime");
            // An empty or "0" begin time becomes DateTime.MinValue.
            if (begintime == string.Empty || begintime == "0")
                cms.beginTime = DateTime.MinValue;
            else
                cms.beginTime = DateTime.Parse(begintime);
            // HadGet holds the mission state: 0 is free and 1 is set by SendHeroToCountryMission.
            // IsOnCountryMission treats any value above 0 as keeping the heroes busy.
            cms.state = query.GetInteger("HadGet");
            cms.index = query.GetInteger("Inde");
            this.countrymissionsaves.Add(cms);
        }
        query.Release();
        /*
         * 读取占领城池
         * */
        query = new SQLiteQuery(db, "SELECT * FROM CountryFight Order By ID");
        while (query.Step())
        {
            CountryFightSave cfs = new CountryFightSave();
            cfs.id = query.GetInteger("ID");
            cfs.playerid = query.GetInteger("PlayerId");
            cfs.city = query.GetInteger("City");
            cfs.lv = query.GetInteger("Lv");
            // Coin and Power are read as doubles and kept as floats, because CountryFightSuccess
            // takes fractions of them.
            cfs.coin = (float)query.GetDouble("Coin");
            cfs.power = (float)query.GetDouble("Power");
            cfs.bad = query.GetInteger("Bad");
            cfs.strengthlv = query.GetInteger("StrengthLv");

            // Times stored as "0" or empty keep the CountryFightSave default.
            string getCointime = query.GetString("CoinGetTime");
            if (getCointime != "0" && getCointime != string.Empty)
            {
                cfs.coinGetTime = DateTime.Parse(getCointime);
            }
            string getPowertime = query.GetString("PowerGetTime");
            if (getPowertime != "0" && getPowertime != string.Empty)
            {
                cfs.powerGetTime = DateTime.Parse(getPowertime);
            }
            this.countryfightsaves.Add(cfs);
        }
        query.Release();
        /*
        * 读取据点占领
        * */
        query = new SQLiteQuery(db, "SELECT * FROM CountrySpecialFight Order By ID");
        while (query.Step())
        {
            CountrySpecialFightSave cfs = new CountrySpecialFightSave();
            cfs.id = query.GetInteger("ID");
            cfs.specialid = query.GetInteger("SpecialId");
            cfs.specialcityPositionID = query.GetInteger("SpecialCity");
            cfs.bad = query.GetInteger("Bad");
            this.countryspecialfightsaves.Add(cfs);
        }
        query.Release();
        /*
         * 读取战报数据
         * */
        query = new SQLiteQuery(db, "SELECT * FROM CountryFightRecord");
        while (query.Step())
        {
            CountryFightRecordSave cfrs = new CountryFightRecordSave();
            cfrs.id = query.GetInteger("ID");
            cfrs.playerid = query.GetInteger("PlayerId");
            cfrs.recordType = query.GetInteger("RecordType");
            string fighttimes = query.GetString("FightTime");
            if (fighttimes != string.Empty && fighttimes != "0")
            {
                cfrs.fightTime = DateTime.Parse(fighttimes);
            }
            cfrs.robbedCoin = query.GetInteger("RobbedCoin");
            cfrs.robbedPower = query.GetInteger("RobbedPower");
            this.countryfightrecordsaves.Add(cfrs);
        }
        query.Release();
        /*
         * 读取抽奖
         * */
        query = new SQLiteQuery(db, "SELECT * FROM LuckDraw");
        while (query.Step())
        {
            LuckDrawSave LDS = new LuckDrawSave();
            LDS.id = query.GetInteger("ID");
            LDS.infoid = query.GetInteger("InfoId");
            // Stat is a comma list holding one reward id per box position; LuckDrawBox writes at
            // position index - 1.
            string LuckDrawStat = query.GetString("Stat");
            string[] LuckDrawStats = LuckDrawStat.Split(',');
            for (int i = 0; i < LuckDrawStats.Length; i++)
            {
                LDS.stat.Add(int.Parse(LuckDrawStats[i]));
            }

            this.luckdrawsaves.Add(LDS);
        }
        query.Release();

        /*
        * 读取每日任务进度保存
        * */
        query = new SQLiteQuery(db, "SELECT * FROM DailyTaskProgress");
        // This is a single-row table. Without a row, the in-memory progress keeps its current
        // values.
        if (query.Step())
        {
            dailytaskprogress.activecount = query.GetInteger("ActiveCount");
            dailytaskprogress.arenafight = query.GetInteger("ArenaFight");
            dailytaskprogress.arenavictory = query.GetInteger("ArenaVictory");
            dailytaskprogress.countryvictory = query.GetInteger("CountryVictory");
            dailytaskprogress.mysterybuytimes = query.GetInteger("MysteryBuyTimes");
            dailytaskprogress.specialherouplvtimes = query.GetInteger("SpecialHeroUpLvTimes");
            dailytaskprogress.traintimes = query.GetInteger("TrainTimes");
            dailytaskprogress.countrymissionsuccesstimes = query.GetInteger("CountryMissionSuccessTimes");
            dailytaskprogress.countrymissionsendtimes = query.GetInteger("CountryMissionSendTimes");
            dailytaskprogress.treasuretimes = query.GetInteger("TreasureTimes");
            dailytaskprogress.pubtimes = query.GetInteger("PubTimes");
            dailytaskprogress.battlemopuptimes = query.GetInteger("BattleMopUpTimes");
            dailytaskprogress.rankshopbuytimes = query.GetInteger("RankShopBuyTimes");
            // ChallengeDiffOnce is a comma list, five zeros after ResetDailyTaskProgress.
            string cdonce = query.GetString("ChallengeDiffOnce");
            string[] cdonces = cdonce.Split(',');
            for (int i = 0; i < cdonces.Length; i++)
            {
                dailytaskprogress.challengediffonce.Add(int.Parse(cdonces[i]));
            }
            dailytaskprogress.godequipuplvtimes = query.GetInteger("GodEquipUpLvTimes");
            dailytaskprogress.equipuplvtimes = query.GetInteger("EquipUpLvTimes");
            dailytaskprogress.drawboxstat1 = query.GetInteger("DrawBoxStat1");
            dailytaskprogress.drawboxstat2 = query.GetInteger("DrawBoxStat2");
            dailytaskprogress.drawboxstat3 = query.GetInteger("DrawBoxStat3");
        }
        query.Release();

        /*
        * 读取每日任务数据
        * */
        query = new SQLiteQuery(db, "SELECT * FROM DailyTasks");
        while (query.Step())
        {
            DailyTaskSave dts = new DailyTaskSave();
            dts.id = query.GetInteger("ID");
            dts.state = query.GetInteger("State");
            // An empty or "0" begin time leaves the default value.
            string bt = query.GetString("BeginTime");
            if (bt != string.Empty && bt != "0")
            {
                dts.begintime = DateTime.Parse(bt);
            }

            this.dailytasksaves.Add(dts);
        }
        query.Release();



        /*
         * 读取支付订单数据
         * */
        query = new SQLiteQuery(db, "SELECT * FROM PayStrList");
        while (query.Step())
        {
            paystrInfo info=new paystrInfo();
            info.orderid = query.GetString("OrderIDStr");
            info.propid = query.GetString("PropID");
            info.count = query.GetInteger("Count");
            // hasSendMessage has no column in the table, so it starts false after every load.
            info.hasSendMessage = false;
            this.paystrList.Add(info);
        }
        query.Release();
        // Must run last, because it reads the mapScenerewardstats and levelsaves built above and
        // then calls RefreshLevelRecord.
        InitMapSceneData();

    }

    /// <summary>
    /// 存储本地还是网络
    /// </summary>
    /// <returns><c>true</c>, if save local was needed, <c>false</c> otherwise.</returns>
    /// <param name="str">String.</param>
    bool NeedSaveLocal(string str)
    {
        // Chooses between local and remote storage. In the normal network mode it returns true,
        // and the caller runs its SQLite statement. In any other mode it passes the given name to
        // NetManager.autoUploadData and returns false, so the caller skips the local write.
        // Callers have usually changed memory already, so memory is updated either way.
        if ((int)GameManager.GetInstance().gamenettype == (int)NetType.Normal)
        {
            return true;
        }
        else
        {
            NetManager.autoUploadData(str);
            return false;
        }
    }

    /// <summary>
    /// 获取抽奖存储信息
    /// </summary>
    /// <returns></returns>
    /// <param name="id">Identifier.</param>
    public LuckDrawSave GetLuckDrawSave(int id)
    {
        // Linear search by id; returns null when no draw is stored under that id.
        for (int i = 0; i < this.luckdrawsaves.Count; i++)
        {
            if (this.luckdrawsaves[i].id == id)
            {
                return this.luckdrawsaves[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 设置玩家好运抽奖箱子状态
    /// </summary>
    /// <param name="id">抽奖信息id</param>
    /// <param name="rewardid">抽奖出来的奖励id</param>
    /// <param name="index">那个位置点击抽奖出来的</param>
    public void LuckDrawBox(int id, int rewardid, int index)
    {
        // Stores the drawn reward at a 1-based box position, so index 3 writes stat[2]. Nothing
        // happens when the draw id is unknown.
        LuckDrawSave LDS = GetLuckDrawSave(id);
        if (LDS == null)
        {
            return;
        }
        // index must lie between 1 and stat.Count; outside that range the list indexer throws.
        LDS.stat[index - 1] = rewardid;
        // The object passed in is the stored one, so SaveLuckDraw takes its update path and only
        // rewrites the row.
        SaveLuckDraw(LDS);
    }
    /// <summary>
    /// 保存好运抽奖信息
    /// </summary>
    /// <param name="_save">Save.</param>
    public void SaveLuckDraw(LuckDrawSave _save)
    {
        // Upsert keyed by id. An unknown id appends the given object and inserts a row. A known id
        // copies the fields onto the stored object and updates the row. In both cases the stat
        // list is joined with commas, so [0,5,0] becomes "0,5,0".
        LuckDrawSave LDS = GetLuckDrawSave(_save.id);
        if (LDS == null)
        {
            this.luckdrawsaves.Add(_save);
            string s = string.Empty;
            for (int i = 0; i < _save.stat.Count; i++)
            {
                s += _save.stat[i];
                if (i < _save.stat.Count - 1)
                {
                    s += ",";
                }
            }
            if (NeedSaveLocal("LuckDraw"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "INSERT INTO LuckDraw(ID,InfoId,Stat)VALUES(?,?,?)");
                query.Bind(_save.id);
                query.Bind(_save.infoid);
                query.Bind(s);
                query.Step();
                query.Release();
                db.Close();
            }
        }
        else
        {
            LDS.id = _save.id;
            LDS.infoid = _save.infoid;
            // The stored record now points to the caller's list object itself, so later changes to
            // that list show in both.
            LDS.stat = _save.stat;
            string s = string.Empty;
            for (int i = 0; i < _save.stat.Count; i++)
            {
                s += _save.stat[i];
                if (i < _save.stat.Count - 1)
                {
                    s += ",";
                }
            }
            if (NeedSaveLocal("LuckDraw"))
            {
                db.Open(saveData);
                // The id is concatenated into the WHERE clause, while the other values go through
                // placeholders.
                SQLiteQuery query = new SQLiteQuery(db, "UPDATE LuckDraw Set InfoId=(?),Stat=(?) WHERE ID=" + _save.id);
                query.Bind(_save.infoid);
                query.Bind(s);
                query.Step();
                query.Release();
                db.Close();
            }
        }
    }
    /// <summary>
    /// 清除好运抽奖信息
    /// </summary>
    public void ClearAllLuckDrawSave()
    {
        // Clears memory in every mode, but empties the table only in the normal network mode.
        this.luckdrawsaves.Clear();
        if (NeedSaveLocal("LuckDraw"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "DELETE FROM LuckDraw");
            query.Step();
            query.Release();
            db.Close();
        }
    }



    //--------------每日任务系统-------------------
    public DailyTaskSave GetDailyTaskSave(int id)
    {
        // Linear search by id; returns null when the task has no saved record.
        for (int i = 0; i < this.dailytasksaves.Count; i++)
        {
            if (this.dailytasksaves[i].id == id)
            {
                return this.dailytasksaves[i];
            }
        }
        return null;
    }
    public void SaveDailyTask(DailyTaskSave _save)
    {
        // Upsert keyed by id, with the same pattern as SaveLuckDraw. begintime is stored with
        // DateTime.ToString, so LoadSaveData can parse it back.
        DailyTaskSave dts = GetDailyTaskSave(_save.id);
        if (dts == null)
        {
            this.dailytasksaves.Add(_save);
            if (NeedSaveLocal("DailyTask"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "INSERT INTO DailyTasks(ID,State,BeginTime)VALUES(?,?,?)");
                query.Bind(_save.id);
                query.Bind(_save.state);
                query.Bind(_save.begintime.ToString());
                query.Step();
                query.Release();
                db.Close();
            }
        }
        else
        {
            dts.state = _save.state;
            dts.begintime = _save.begintime;
            if (NeedSaveLocal("DailyTask"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "UPDATE DailyTasks Set State=(?),BeginTime=(?) WHERE ID=" + _save.id);
                query.Bind(_save.state);
                query.Bind(_save.begintime.ToString());
                query.Step();
                query.Release();
                db.Close();
            }
        }
    }
    public void DeleteDailyTask(int _id)
    {
        // Removes the first record with the id, deletes its row when writing locally, then stops.
        // An unknown id changes nothing.
        for (int i = 0; i < this.dailytasksaves.Count; i++)
        {
            if (this.dailytasksaves[i].id == _id)
            {
                this.dailytasksaves.RemoveAt(i);
                if (NeedSaveLocal("DailyTask"))
                {
                    db.Open(saveData);
                    SQLiteQuery query = new SQLiteQuery(db, "DELETE FROM DailyTasks WHERE ID=" + _id);
                    query.Step();
                    query.Release();
                    db.Close();
                }
                break;
            }
        }
    }
    public void ClearAllDailyTask()
    {
        // Clears memory in every mode and the table only in the normal network mode.
        this.dailytasksaves.Clear();
        if (NeedSaveLocal("DailyTask"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "DELETE FROM DailyTasks");
            query.Step();
            query.Release();
            db.Close();
        }
    }
    public List<RewardProcess> FinishDailyTask(DailyTaskSave _save)
    {
        // Completes a task once. Only a stored task in the Normal state is switched to Completed,
        // saved and paid out. Its active points are added to the day's total, capped at 100: with
        // 90 points and a task worth 20, the total becomes 100, not 110. Returns the reward list
        // from ToGetReward, or null when the task is unknown or not in the Normal state.
        DailyTaskSave dts = GetDailyTaskSave(_save.id);
        if (dts != null && dts.state == (int)DailyTaskState.Normal)
        {
            dts.state = (int)DailyTaskState.Completed;
            // dts is the stored object, so SaveDailyTask takes its update path.
            SaveDailyTask(dts);

            dailytaskprogress.activecount = dailytaskprogress.activecount + dts.GetInfo().active;
            if (dailytaskprogress.activecount > 100)
            {
                dailytaskprogress.activecount = 100;
            }
            SaveDailyTaskProgress();
            List<RewardProcess> reward = GameManager.GetInstance().ToGetReward(dts.GetInfo().rewardlist, true);
            return reward;
        }
        return null;
    }
    public void SaveDailyTaskProgress()
    {
        if (NeedSaveLocal("DailyTaskProgress"))
        {
            db.Open(saveData);
            // The statement has no WHERE clause, so it updates every row, which here is the single
            // progress row. With an empty table nothing is stored. The binds must follow the
            // column order of this statement.
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE DailyTaskProgress SET ActiveCount=(?),ArenaFight=(?),ArenaVictory=(?),CountryVictory=(?),MysteryBuyTimes=(?),SpecialHeroUpLvTimes=(?),TrainTimes=(?),CountryMissionSuccessTimes=(?),CountryMissionSendTimes=(?),TreasureTimes=(?),PubTimes=(?),BattleMopUpTimes=(?),RankShopBuyTimes=(?),ChallengeDiffOnce=(?),GodEquipUpLvTimes=(?),EquipUpLvTimes=(?),DrawBoxStat1=(?),DrawBoxStat2=(?),DrawBoxStat3=(?)");
            query.Bind(dailytaskprogress.activecount);
            query.Bind(dailytaskprogress.arenafight);
            query.Bind(dailytaskprogress.arenavictory);
            query.Bind(dailytaskprogress.countryvictory);
            query.Bind(dailytaskprogress.mysterybuytimes);
            query.Bind(dailytaskprogress.specialherouplvtimes);
            query.Bind(dailytaskprogress.traintimes);
            query.Bind(dailytaskprogress.countrymissionsuccesstimes);
            query.Bind(dailytaskprogress.countrymissionsendtimes);
            query.Bind(dailytaskprogress.treasuretimes);
            query.Bind(dailytaskprogress.pubtimes);
            query.Bind(dailytaskprogress.battlemopuptimes);
            query.Bind(dailytaskprogress.rankshopbuytimes);
            // challengediffonce is joined with commas and no trailing comma, so [1,0,0,0,0]
            // becomes "1,0,0,0,0".
            string cdonce = string.Empty;
            for (int i = 0; i < dailytaskprogress.challengediffonce.Count; i++)
            {
                if (i != 0)
                {
                    cdonce += ",";
                }
                cdonce += dailytaskprogress.challengediffonce[i];
            }
            query.Bind(cdonce);
            query.Bind(dailytaskprogress.godequipuplvtimes);
            query.Bind(dailytaskprogress.equipuplvtimes);
            query.Bind(dailytaskprogress.drawboxstat1);
            query.Bind(dailytaskprogress.drawboxstat2);
            query.Bind(dailytaskprogress.drawboxstat3);
            query.Step();
            query.Release();
            db.Close();
        }
    }

    public void ResetDailyTaskProgress()
    {
        // Sets every counter to zero, gives challengediffonce five fresh zero slots, and saves
        // through SaveDailyTaskProgress.
        dailytaskprogress.activecount = 0;
        dailytaskprogress.arenafight = 0;
        dailytaskprogress.arenavictory = 0;
        dailytaskprogress.countryvictory = 0;
        dailytaskprogress.mysterybuytimes = 0;
        dailytaskprogress.specialherouplvtimes = 0;
        dailytaskprogress.traintimes = 0;
        dailytaskprogress.countrymissionsuccesstimes = 0;
        dailytaskprogress.countrymissionsendtimes = 0;
        dailytaskprogress.treasuretimes = 0;
        dailytaskprogress.pubtimes = 0;
        dailytaskprogress.battlemopuptimes = 0;
        dailytaskprogress.rankshopbuytimes = 0;
        dailytaskprogress.challengediffonce = new List<int>() { 0, 0, 0, 0, 0 };
        dailytaskprogress.godequipuplvtimes = 0;
        dailytaskprogress.equipuplvtimes = 0;
        dailytaskprogress.drawboxstat1 = 0;
        dailytaskprogress.drawboxstat2 = 0;
        dailytaskprogress.drawboxstat3 = 0;
        SaveDailyTaskProgress();
    }

    public List<int> GetHeroCanuseInCountry()
    {
        // This local list hides the herolist field. It collects the ids of owned heroes that are
        // not on a country mission whose state is above 0.
        List<int> herolist = new List<int>();
        for (int i = 0; i < this.herolist.Count; i++)
        {
            if (!IsOnCountryMission(this.herolist[i].id))
            {
                herolist.Add(this.herolist[i].id);
            }
        }
        return herolist;
    }
    public HeroSave UpToLvHeroSave(int id, int lv)
    {
        // Sets the level to lv; it does not add to it. The row is updated only if the SELECT first
        // finds a Hero row with that id. Returns the stored hero, or logs an error and returns
        // null when the hero is not owned.
        HeroSave hs = GetHeroSave(id);
        if (hs != null)
        {
            hs.lv = lv;
            if (NeedSaveLocal("Hero"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "SELECT * FROM Hero WHERE ID=" + hs.id);
                if (query.Step())
                {
                    // The SELECT is released before the UPDATE is prepared, and the shared Release
                    // below then releases the UPDATE.
                    query.Release();
                    query = new SQLiteQuery(db, "UPDATE Hero Set Lv=(?) WHERE ID=" + hs.id);
                    query.Bind(hs.lv);
                    query.Step();
                }
                query.Release();
                db.Close();
            }
            return hs;
        }
        else
        {
            UnityEngine.Debug.LogError("升级等级出错 未获得该英雄:" + id);
            return null;
        }

    }
    /// <summary>
    /// 获得英雄
    /// </summary>
    /// <param name="id">Identifier.</param>
    public HeroSave GetHeroSave(int id)
    {
        for (int i = 0; i < this.herolist.Count; i++)
        {
            if (id == this.herolist[i].id)
            {
                return this.herolist[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 获得特殊英雄
    /// </summary>
    /// <param name="id">Identifier.</param>
    public SpecialHeroSave GetSpecialHeroSave(int id)
    {
        for (int i = 0; i < this.specialherolist.Count; i++)
        {
            if (id == this.specialherolist[i].id)
            {
                return this.specialherolist[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 添加英雄
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="count">Count.</param>
    private void AddHeroSaveById(int id, bool seton, int count, bool newsavedata)
    {
        // Adds a hero only when its id is not owned yet. A new hero starts at level 1 with star
        // equal to count, capped at 5, and with six fixed-equipment slots at level 1 and step 1.
        // newsavedata true forces the row to be written outside the normal network mode, as Init
        // needs for a new save.
        if (this.herolist.Find(p => p.id == id) == null)
        {

            HeroSave hs = new HeroSave();
            hs.id = id;
            hs.lv = 1;
            hs.star = count;
            // Six entries, one per fixed slot; AddFixedEquipLv and AddFixedEquipStar index them by
            // pos - 1.
            for (int i = 0; i < 6; i++)
            {
                hs.fixedequiplvlist.Add(1);
                hs.fixedequipsteplist.Add(1);
            }
            // Example: a count of 7 logs a warning and stores 5 stars.
            if (hs.star > 5)
            {
                Debug.LogWarning("AddHeroSaveById star>5,id:" + id + " count:" + count);
                hs.star = 5;
            }
            this.herolist.Add(hs);
            if (newsavedata || NeedSaveLocal("Hero"))
            {
                db.Open(saveData);
                // Equip is written as 0 and both lists as six ones, matching the in-memory
                // defaults built above.
                SQLiteQuery query = new SQLiteQuery(db, "INSERT INTO Hero(ID,Lv,Star,Equip,FixedEquipLv,FixedEquipStar)VALUES(?,?,?,0,?,?)");
                query.Bind(hs.id);
                query.Bind(hs.lv);
                query.Bind(hs.star);
                query.Bind("1,1,1,1,1,1");
                query.Bind("1,1,1,1,1,1");
                query.Step();
                query.Release();
                db.Close();
            }
        }
        else
        {
            Debug.LogWarning("获取了已有的武将，此接口请不要调用，请调用GetHeroByID");
        }
        // Runs for new and existing heroes alike. When seton is true and the hero holds no team
        // slot, SetHeroOn puts it in the first free slot of the fill order.
        if (IsOnBattle(id) == 0 && seton)//没有出战
        {
            SetHeroOn(id, newsavedata);
        }
    }
    /// <summary>
    /// pos is 1-based over the six fixed slots, and level is added rather than set. Example: pos 2
    /// with level 1 turns [1,1,1,1,1,1] into [1,2,1,1,1,1], stored as "1,2,1,1,1,1". Every hero
    /// entry with that id is changed.
    /// </summary>
    public void AddFixedEquipLv(int id, int pos, int level = 1)
    {
        for (int i = 0; i < this.herolist.Count; i++)
        {
            if (this.herolist[i].id == id)
            {
                this.herolist[i].fixedequiplvlist[pos - 1] += level;
                if (NeedSaveLocal("Hero"))
                {
                    string s = string.Empty;
                    for (int j = 0; j < this.herolist[i].fixedequiplvlist.Count; j++)
                    {
                        // Each value is followed by a comma, and the last comma is removed
                        // afterwards, which needs at least one entry in the list.
                        s = s + this.herolist[i].fixedequiplvlist[j] + ",";
                    }
                    s = s.Remove(s.Length - 1);
                    db.Open(saveData);
                    SQLiteQuery query = new SQLiteQuery(db, "UPDATE Hero SET FixedEquipLv=(?) WHERE ID=" + id);
                    query.Bind(s);
                    query.Step();
                    query.Release();
                    db.Close();
                }
            }
        }
    }

    public void AddFixedEquipStar(int id, int pos)
    {
        // Adds one step to the 1-based fixed slot pos and writes the whole step list back, in the
        // same way as AddFixedEquipLv.
        for (int i = 0; i < this.herolist.Count; i++)
        {
            if (this.herolist[i].id == id)
            {
                this.herolist[i].fixedequipsteplist[pos - 1]++;
                if (NeedSaveLocal("FixedEquipStar"))
                {
                    string s = string.Empty;
                    for (int j = 0; j < this.herolist[i].fixedequipsteplist.Count; j++)
                    {
                        s = s + this.herolist[i].fixedequipsteplist[j] + ",";
                    }
                    s = s.Remove(s.Length - 1);
                    db.Open(saveData);
                    SQLiteQuery query = new SQLiteQuery(db, "UPDATE Hero SET FixedEquipStar=(?) WHERE ID=" + id);
                    query.Bind(s);
                    query.Step();
                    query.Release();
                    db.Close();
                }
            }
        }
    }
    /// <summary>
    /// 判断武将是否出战
    /// </summary>
    /// <returns>0 未出战 1-出战战斗顺序</returns>
    /// <param name="id">Identifier.</param>
    public int IsOnBattle(int id)
    {
        // Returns the 1-based slot that holds the hero, or 0 when the hero is not in the team. An
        // id of 0 matches the first empty slot.
        for (int i = 0; i < this.account.teamlist.Count; i++)
        {
            if (this.account.teamlist[i] == id)
            {
                return i + 1;
            }
        }
        return 0;
    }
    /// <summary>
    /// 从列表中删除英雄
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void DeleteHeroByID(int id)
    {
        // The hero leaves the team first, which writes the team. Then its entry and its row are
        // removed; the row is deleted even when no entry was found.
        SetHeroOffByHero(id);
        for (int i = 0; i < this.herolist.Count; i++)
        {
            if (this.herolist[i].id == id)
            {
                this.herolist.RemoveAt(i);
                break;
            }
        }
        if (NeedSaveLocal("Hero"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "DELETE FROM Hero WHERE ID=" + id);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    /// <summary>
    /// 设置武将上阵
    /// </summary>
    /// <param name="pos">Position.</param>
    /// <param name="id">Identifier.</param>
    public void SetHeroOn(int pos, int id, bool newsavedata)
    {
        // pos is 1-based, so pos 3 writes teamlist[2]. The whole team is then written as a comma
        // list: [0,601,0,0,602,0] becomes "0,601,0,0,602,0".
        this.account.teamlist[pos - 1] = id;
        // newsavedata true writes whatever the network mode, as needed during seeding.
        if (newsavedata || NeedSaveLocal("Account"))
        {
            string ids = string.Empty;
            for (int i = 0; i < this.account.teamlist.Count; i++)
            {
                ids = ids + this.account.teamlist[i] + ",";
            }
            ids = ids.Remove(ids.Length - 1);
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET Team=(?)");
            query.Bind(ids);
            query.Step();
            query.Release();
            db.Close();
        }
        // Skipped while a new save is being seeded.
        if (!newsavedata)
            MainMenu.GetInstance().RefreshHeroRedPoint();
    }
    /// <summary>
    /// 设置武将上阵
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void SetHeroOn(int id, bool newsavedata)
    {
        // Free slots are filled in this order of 1-based positions. Example: in team
        // [0,601,0,0,0,0] slot 2 is taken, so the next hero goes to slot 5. When the team is full,
        // the hero is left out.
        int[] sortlist = new int[] { 2, 5, 1, 3, 4, 6 };
        for (int i = 0; i < sortlist.Length; i++)
        {
            if (this.account.teamlist[sortlist[i] - 1] == 0)
            {
                SetHeroOn(sortlist[i], id, newsavedata);
                break;
            }
        }
    }
    /// <summary>
    /// 设置从位置下阵
    /// </summary>
    /// <param name="posid">Position.</param>
    public void SetHeroOffByPos(int posid)
    {
        // Clears a slot only when it is occupied, by writing hero id 0 into it.
        if (this.account.teamlist[posid - 1] > 0)
            SetHeroOn(posid, 0, false);
    }
    /// <summary>
    /// 设置从英雄信息下阵,返回下阵位置
    /// </summary>
    /// <param name="heroid">Hero identifier.</param>
    public int SetHeroOffByHero(int heroid)
    {
        // Returns the 1-based slot the hero was removed from, or 0 when it was not in the team.
        for (int i = 0; i < this.account.teamlist.Count; i++)
        {
            if (this.account.teamlist[i] == heroid)
            {
                SetHeroOn(i + 1, 0, false);
                return i + 1;
            }
        }
        return 0;
    }

    public int GetTeamCount()
    {
        // Counts the slots that hold a non-zero hero id.
        int count = 0;
        for (int i = 0; i < this.account.teamlist.Count; i++)
        {
            if (this.account.teamlist[i] != 0)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// 穿戴特殊武将
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="b">If set to <c>true</c> b.</param>
    public void SetSpecialHeroOn(int id, bool b)
    {
        // Sets IsOn, stored as 1 or 0, for the first special hero with the id.
        for (int i = 0; i < this.specialherolist.Count; i++)
        {
            if (this.specialherolist[i].id == id)
            {
                this.specialherolist[i].on = b;
                if (NeedSaveLocal("SpecialHero"))
                {
                    db.Open(saveData);
                    SQLiteQuery query = new SQLiteQuery(db, "UPDATE SpecialHero Set IsOn=(?) WHERE ID=" + id);
                    query.Bind(b ? 1 : 0);
                    query.Step();
                    query.Release();
                    db.Close();
                }
                break;
            }
        }
    }
    /// <summary>
    /// 添加特殊英雄
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void AddSpecialHero(int id)
    {
        // Appends a new special hero at level 1 and step 1, switched on, without looking for an
        // existing entry with the same id.
        SpecialHeroSave shs = new SpecialHeroSave();
        shs.id = id;
        shs.lv = 1;
        shs.step = 1;
        shs.on = true;
        this.specialherolist.Add(shs);
        if (NeedSaveLocal("SpecialHero"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "INSERT INTO SpecialHero(ID,Step,Lv,IsOn) VALUES(?,1,1,1)");
            query.Bind(shs.id);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    /// <summary>
    /// 注意 加等级只传入2-40级的英雄 40级以上的不用传入
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void UpToLvSpecialHeroSave(int id)
    {
        // Adds exactly one level to the first entry with the id; no upper bound is applied here.
        for (int i = 0; i < this.specialherolist.Count; i++)
        {
            if (this.specialherolist[i].id == id)
            {
                this.specialherolist[i].lv++;
                if (NeedSaveLocal("SpecialHero"))
                {
                    db.Open(saveData);
                    SQLiteQuery query = new SQLiteQuery(db, "UPDATE SpecialHero Set Lv=(?) WHERE ID=" + id);
                    query.Bind(this.specialherolist[i].lv);
                    query.Step();
                    query.Release();
                    db.Close();
                }
                break;
            }
        }
    }

    /// <summary>
    /// 注意 加Step只传入2-5星 5星以上的不用传入
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void UpToStepSpecialHeroSave(int id)
    {
        // Adds one step to the first entry with the id; no upper bound is applied here.
        for (int i = 0; i < this.specialherolist.Count; i++)
        {
            if (this.specialherolist[i].id == id)
            {
                this.specialherolist[i].step++;
                if (NeedSaveLocal("SpecialHero"))
                {
                    db.Open(saveData);
                    SQLiteQuery query = new SQLiteQuery(db, "UPDATE SpecialHero Set Step=(?) WHERE ID=" + id);
                    query.Bind(this.specialherolist[i].step);
                    query.Step();
                    query.Release();
                    db.Close();
                }
                break;
            }
        }
    }
    /// <summary>
    /// 开服初始化数据
    /// </summary>
    public void InitMapSceneData()
    {
        // Builds one MapSceneSave per configured scene. crewardstat is the same object as
        // mapScenerewardstats[id - 1], and levelsavelist holds the stored LevelSave objects, so
        // star and box changes made elsewhere show through without copying. The scenes are
        // appended to mapscenesaves, which LoadSaveData has cleared.
        for (int i = 0; i < GameManager.localdata.mapscenes.Count; i++)
        {
            MapSceneInfo info = GameManager.localdata.mapscenes[i];
            MapSceneSave save = new MapSceneSave();
            save.id = info.id;
            save.crewardstat = this.mapScenerewardstats[save.id - 1];
            for (int j = 0; j < info.LevelList.Count; j++)
            {
                LevelInfo levelInfo = info.LevelList[j];
                LevelSave level = GetLevelSave(levelInfo.id);
                save.levelsavelist.Add(level);
            }
            this.mapscenesaves.Add(save);
        }
        // Recomputes the next scene and level from the data just linked.
        RefreshLevelRecord();
    }

    /// <summary>
    /// 设置场景是否领取宝箱
    /// </summary>
    /// <param name="mapsceneid">Mapsceneid.</param>
    /// <param name="boxindex">Boxindex.</param>
    public void SetMapsceneBoxStat(int mapsceneid, int boxindex)
    {
        // Box progress only moves forward. With BoxRewardStat 2, a call with boxindex 1 logs an
        // error and changes nothing, while boxindex 3 sets it to 3. An equal value is accepted and
        // written again.
        MapSceneRewardStat save = null;
        for (int i = 0; i < this.mapScenerewardstats.Count; i++)
        {
            if (this.mapScenerewardstats[i].id == mapsceneid)
            {
                if (this.mapScenerewardstats[i].BoxRewardStat > boxindex)
                {
                    Debug.LogError("宝箱记录大于要领取的记录!");
                    return;
                }
                this.mapScenerewardstats[i].BoxRewardStat = boxindex;
                save = this.mapScenerewardstats[i];
                break;
            }
        }
        // Upsert: the SELECT decides between INSERT and UPDATE, because the table may have no row
        // for a scene whose box was never claimed.
        if (save != null && NeedSaveLocal("Mapscene"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "SELECT * FROM Mapscene  WHERE ID=" + mapsceneid);
            if (!query.Step())
            {
                query.Release();
                SQLiteQuery query1 = new SQLiteQuery(db, "INSERT INTO Mapscene(ID,BoxRewardStat) VALUES(?,?)");
                query1.Bind(save.id);
                query1.Bind(save.BoxRewardStat);
                query1.Step();
                query1.Release();
            }
            else
            {
                query.Release();
                query = new SQLiteQuery(db, "UPDATE Mapscene Set BoxRewardStat=(?) WHERE ID=" + mapsceneid);
                query.Bind(save.BoxRewardStat);
                query.Step();
                query.Release();
            }
            db.Close();
        }
    }

    /// <summary>
    /// 获得Mapscene存储信息
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// 
    public MapSceneSave GetMapSceneSave(int id)
    {
        // Ids above 1000 are daily scenes and are searched in dailyscenesaves; all other ids are
        // searched in mapscenesaves. Returns null when nothing is found.
        if (id > 1000)
        {
            for (int i = 0; i < this.dailyscenesaves.Count; i++)
            {
                if (this.dailyscenesaves[i].id == id)
                {
                    return this.dailyscenesaves[i];
                }
            }
        }
        else
        {
            for (int i = 0; i < this.mapscenesaves.Count; i++)
            {
                if (this.mapscenesaves[i].id == id)
                {
                    return this.mapscenesaves[i];
                }
            }
        }
        return null;
    }
    /// <summary>
    /// 获得行关卡存储信息
    /// </summary>
    /// <param name="id">Identifier.</param>
    public LevelSave GetLevelSave(int id)
    {
        // Uses the same split as GetMapSceneSave: ids above 1000 are searched in dailylevelsaves,
        // the rest in levelsaves.
        if (id > 1000)
        {
            for (int i = 0; i < this.dailylevelsaves.Count; i++)
            {
                if (this.dailylevelsaves[i].id == id)
                {
                    return this.dailylevelsaves[i];
                }
            }
        }
        else
        {
            for (int i = 0; i < this.levelsaves.Count; i++)
            {
                if (this.levelsaves[i].id == id)
                {
                    return this.levelsaves[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 刷新关卡记录
    /// </summary>
    public void RefreshLevelRecord()
    {
        // GetNextLevel receives the highest level id that has stars and returns the next level id
        // at [0] and its scene id at [1]. The values are used only when [0] is positive; otherwise
        // the previous ones stay.
        int record = GetLevelRecord();
        int[] nextlevel = GameManager.localdata.GetNextLevel(record);
        if (nextlevel[0] > 0)
        {
            this.NewLevelID = nextlevel[0];
            this.NewMapSceneID = nextlevel[1];
        }
        Debug.Log("刷新关卡记录: NewMapSceneID:" + NewMapSceneID + " NewLevelID:" + NewLevelID);
    }

    int GetLevelRecord()
    {
        // Runs the record search on this instance; GetSaveFromNet uses the other overload on a
        // separate instance.
        return GetLevelRecord(this);
    }

    int GetLevelRecord(SaveData savedata)
    {
        // Returns the largest level id with at least one star, or 0 when no level has stars.
        // Example: stars on levels 1 to 5 and none on level 6 give 5.
        int re = 0;
        for (int i = 0; i < savedata.levelsaves.Count; i++)
        {
            if (savedata.levelsaves[i].id >= re)
            {
                if (savedata.levelsaves[i].star > 0)
                {
                    re = savedata.levelsaves[i].id;
                }
            }
        }
        return re;
    }
    /// <summary>
    /// 执行过关斩将里的关卡信息，已经成功领取了掉落后调用
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="star">Star.</param>
    public void UpdateDailyLevelSave(int id, int star)
    {
        //id大于1000为每日关卡
        if (id < 1000) return;
        // Ids below 1000 return early, so 1000 itself passes. Only a higher star count is saved:
        // with 2 stored, a new 3 is saved, while a new 2 or 1 returns without writing.
        LevelSave save = GetLevelSave(id);
        if (save == null)
        {
            save = new LevelSave();
            save.id = id;
            save.star = star;
            this.levelsaves.Add(save);
        }
        else
        {
            if (save.star >= star)
            {
                return;
            }
            else
            {
                save.star = star;
            }
        }
        Debug.Log("UpdateDailyLevelSave: levelsave.star" + save.star);
        // Upsert against DailyLevel, decided by the SELECT. The update writes the star argument,
        // which equals save.star at this point.
        if (NeedSaveLocal("DailyLevel"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "SELECT * FROM DailyLevel  WHERE ID=" + id);
            if (!query.Step())
            {
                query.Release();
                SQLiteQuery query1 = new SQLiteQuery(db, "INSERT INTO DailyLevel(ID,Star) VALUES(?,?)");
                query1.Bind(save.id);
                query1.Bind(save.star);
                query1.Step();
                query1.Release();
            }
            else
            {
                query.Release();
                query = new SQLiteQuery(db, "UPDATE DailyLevel Set Star=(?) WHERE ID=" + id);
                query.Bind(star);
                query.Step();
                query.Release();
            }
            db.Close();
        }
    }
    /// <summary>
    /// 执行普通的关卡信息，已经成功领取了掉落后调用
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="star">Star.</param>
    public void UpdateLevelSave(int id, int star)
    {
        //id大于1000为每日关卡
        if (id < 1 || id > 1000) return;
        // Handles normal levels only, ids 1 to 1000. As in UpdateDailyLevelSave, stars are only
        // raised. After a raise the row is inserted or updated and the next level is recomputed.
        LevelSave save = GetLevelSave(id);
        if (save == null)
        {
            save = new LevelSave();
            save.id = id;
            save.star = star;
            save.challengeTimes = 0;
            this.levelsaves.Add(save);
        }
        else
        {
            if (save.star >= star)
            {
                return;
            }
            else
            {
                save.star = star;
            }
        }
        if (NeedSaveLocal("Level"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "SELECT * FROM Level  WHERE ID=" + id);
            if (!query.Step())
            {
                query.Release();
                // A new Level row gets only ID and Star, so ChallengeTimes takes the column
                // default.
                SQLiteQuery query1 = new SQLiteQuery(db, "INSERT INTO Level(ID,Star) VALUES(?,?)");
                query1.Bind(save.id);
                query1.Bind(save.star);
                query1.Step();
                query1.Release();
            }
            else
            {
                query.Release();
                query = new SQLiteQuery(db, "UPDATE Level Set Star=(?) WHERE ID=" + id);
                query.Bind(star);
                query.Step();
                query.Release();
            }
            db.Close();
        }
        // Reached only after the stars were raised, because a lower or equal star count returns
        // earlier.
        RefreshLevelRecord();
    }
    /// <summary>
    /// 增加过关斩将某个场景的挑战次数,目前只有扫荡用
    /// </summary>
    public void AddMapChallengeTimes(int id, int times)
    {
        // Handles daily scenes only. The count is added and capped at MaxLevelChallengeTimes: with
        // a cap of 3, a stored 2 plus times 2 gives 3. A scene already at the cap is left alone.
        if (id < 1000) return;
        MapSceneSave save = GetMapSceneSave(id);

        if (save != null && save.challengeTimes < GameManager.GetInstance().MaxLevelChallengeTimes)
        {
            save.challengeTimes += times;
            if (save.challengeTimes > GameManager.GetInstance().MaxLevelChallengeTimes)
            {
                save.challengeTimes = GameManager.GetInstance().MaxLevelChallengeTimes;
            }
            if (NeedSaveLocal("DailyScene"))
            {
                db.Open(saveData);
                // Upsert into DailyScene, decided by the SELECT.
                SQLiteQuery query = new SQLiteQuery(db, "SELECT * FROM DailyScene  WHERE ID=" + id);
                if (!query.Step())
                {
                    query.Release();
                    SQLiteQuery query1 = new SQLiteQuery(db, "INSERT INTO DailyScene(ID,ChallengeTimes) VALUES(?,?)");
                    query1.Bind(save.id);
                    query1.Bind(save.challengeTimes);
                    query1.Step();
                    query1.Release();
                }
                else
                {
                    query.Release();
                    SQLiteQuery query1 = new SQLiteQuery(db, "UPDATE DailyScene Set ChallengeTimes=(?) WHERE ID=" + id);
                    query1.Bind(save.challengeTimes);
                    query1.Step();
                    query1.Release();
                }
                db.Close();
            }
        }
    }

    /// <summary>
    /// 增加过关斩将的挑战次数,目前只有扫荡用
    /// </summary>
    public void AddLevelChallengeTimes(int id, int times)
    {
        // A normal level (1 to 1000) that has at least one star and is below the cap gets times
        // added, capped at MaxLevelChallengeTimes. Only an existing Level row is updated.
        if (id < 1 || id > 1000) return;
        LevelSave save = GetLevelSave(id);
        if (save != null && save.star > 0 && save.challengeTimes < GameManager.GetInstance().MaxLevelChallengeTimes)
        {
            save.challengeTimes += times;
            if (save.challengeTimes > GameManager.GetInstance().MaxLevelChallengeTimes)
            {
                save.challengeTimes = GameManager.GetInstance().MaxLevelChallengeTimes;
            }
            if (NeedSaveLocal("Level"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "UPDATE Level Set ChallengeTimes=(?) WHERE ID=" + id);
                query.Bind(save.challengeTimes);
                query.Step();
                query.Release();
                db.Close();
            }
        }
    }
    /// <summary>
    /// 强制设置关卡的挑战次数
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="times">Times.</param>
    public void SetLevelChallengeTimes(int id, int times)
    {
        // Sets the count rather than adding to it, after capping times at MaxLevelChallengeTimes.
        // A level without stars is left unchanged.
        if (id < 1 || id > 1000) return;
        LevelSave save = GetLevelSave(id);
        if (times > GameManager.GetInstance().MaxLevelChallengeTimes)
        {
            times = GameManager.GetInstance().MaxLevelChallengeTimes;
        }
        if (save != null && save.star > 0)
        {
            save.challengeTimes = times;
            if (NeedSaveLocal("Level"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "UPDATE Level Set ChallengeTimes=(?) WHERE ID=" + id);
                query.Bind(save.challengeTimes);
                query.Step();
                query.Release();
                db.Close();
            }
        }
    }
    /// <summary>
    /// 清空过关斩将所有场景的挑战次数
    /// </summary>
    public void ResetAllLevelChallengeTimes()
    {
        // Sets the challenge counts of normal levels and daily scenes to zero in memory.
        for (int i = 0; i < this.levelsaves.Count; i++)
        {
            this.levelsaves[i].challengeTimes = 0;
        }
        for (int i = 0; i < this.dailyscenesaves.Count; i++)
        {
            this.dailyscenesaves[i].challengeTimes = 0;
        }
        // Both NeedSaveLocal calls run, so outside the normal mode both names are handed to the
        // upload. The UPDATE statements, which have no WHERE clause, run only when both calls
        // allow local writes.
        bool levelbelow = NeedSaveLocal("Level");
        bool scenebelow = NeedSaveLocal("DailyScene");
        if (levelbelow && scenebelow)
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Level Set ChallengeTimes=(?)");
            query.Bind(0);
            query.Step();
            query.Release();

            query = new SQLiteQuery(db, "UPDATE DailyScene Set ChallengeTimes=(?)");
            query.Bind(0);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    /// <summary>
    /// 扫荡关卡
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="count">Count.</param>
    public List<List<Reward>> mopUpLevel(int id, int count = 1)
    {
        // Returns one reward list per sweep. The result is empty when the level is unknown or has
        // fewer than 3 stars.
        List<List<Reward>> rewardss = new List<List<Reward>>();
        Debug.Log("扫荡关卡id:" + id + "  count:" + count);
        LevelSave save = GetLevelSave(id);
        if (save != null && save.star >= 3)
        {
            // The sweep count is cut to the challenges that are left: with a cap of 5, 3 used and
            // a count of 10, 2 sweeps run. With none left, count becomes 0 or less and no rewards
            // are produced.
            if (count > GameManager.GetInstance().MaxLevelChallengeTimes - save.challengeTimes)
                count = GameManager.GetInstance().MaxLevelChallengeTimes - save.challengeTimes;
            // A daily level charges its scene, found through the level info's mapID; a normal
            // level charges itself.
            if (id > 1000)
                AddMapChallengeTimes(save.GetInfo().mapID, count);
            else
                AddLevelChallengeTimes(id, count);
            LevelInfo info = save.GetInfo();


            for (int i = 0; i < count; i++)
            {
                // Each sweep rolls its own rewards from local data. This method only builds the
                // lists; it does not grant them.
                List<Reward> rewards = GameManager.localdata.GetLevelReward(id);
                rewardss.Add(rewards);
            }

        }
        return rewardss;
    }

    //------训练营
    public TrainSave GetTrainSave(int id)
    {
        // Linear search over the training slots by slot id.
        for (int i = 0; i < this.trainsaves.Count; i++)
        {
            if (this.trainsaves[i].id == id)
            {
                return this.trainsaves[i];
            }
        }
        return null;
    }
    public void SetTrainHero(int id, int heroid, int targetlv)
    {
        // Puts a hero into the slot, stamps the start with the current time as text, and stores
        // the target level.
        for (int i = 0; i < this.trainsaves.Count; i++)
        {
            if (this.trainsaves[i].id == id)
            {
                this.trainsaves[i].heroid = heroid;
                this.trainsaves[i].traintime = TimeUtil.GetNowTime().ToString();
                this.trainsaves[i].targetlv = targetlv;
                if (NeedSaveLocal("Train"))
                {
                    db.Open(saveData);
                    SQLiteQuery query = new SQLiteQuery(db, "UPDATE Train SET HeroID=(?),TrainTime=(?),TargetLv=(?),MonsterID=(?) WHERE ID=" + id);
                    query.Bind(heroid);
                    query.Bind(this.trainsaves[i].traintime);
                    query.Bind(targetlv);
                    query.Step();
                    query.Release();
                    db.Close();
                }
                break;
            }
        }
    }

    /// <summary>
    /// heroid must be above 0, so id 0, the empty-slot marker, never counts as training.
    /// </summary>
    public bool IsOnTrain(int id)
    {
        for (int i = 0; i < this.trainsaves.Count; i++)
        {
            if (this.trainsaves[i].heroid == id && this.trainsaves[i].heroid > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Training is over once the start time plus GetHeroUpdateTime(current level, target level)
    /// minutes is no longer in the future. Example: a start at 10:00 with 30 minutes counts as over
    /// from 10:30. Returns false when the hero is in no slot.
    /// </summary>
    public bool IsTrainOver(int id)
    {
        for (int i = 0; i < this.trainsaves.Count; i++)
        {
            if (this.trainsaves[i].heroid == id && this.trainsaves[i].heroid > 0)
            {
                // The hero must be owned, since its level is read here.
                HeroSave hero = GameManager.savedata.GetHeroSave(id);
                float time = GameManager.localdata.GetHeroUpdateTime(hero.lv, this.trainsaves[i].targetlv);

                DateTime b = DateTime.Parse(this.trainsaves[i].traintime);
                System.DateTime afterthirty = b.AddMinutes(time);

                System.TimeSpan now = afterthirty - TimeUtil.GetNowTime();
                return now.TotalSeconds <= 0;
            }
        }
        return false;
    }

    public void SetTrainOver(int id)
    {
        for (int i = 0; i < this.trainsaves.Count; i++)
        {
            if (this.trainsaves[i].id == id)
            {
                // Clearing a slot sets heroid to 0 and traintime to "0", the markers that
                // LoadSaveData and IsOnTrain treat as idle.
                this.trainsaves[i].heroid = 0;
                this.trainsaves[i].traintime = "0";

                if (NeedSaveLocal("Train"))
                {
                    db.Open(saveData);
                    SQLiteQuery query = new SQLiteQuery(db, "UPDATE Train SET TrainTime=(?),HeroID=(?) WHERE ID=" + id);
                    query.Bind(this.trainsaves[i].traintime);
                    query.Bind(0);
                    query.Step();
                    query.Release();
                    db.Close();
                }
                break;
            }
        }
    }

    public void AddTrainSave(int id)
    {
        // Adds an empty slot only for a new id; an existing id returns at once.
        for (int i = 0; i < this.trainsaves.Count; i++)
        {
            if (this.trainsaves[i].id == id)
            {
                return;
            }
        }
        TrainSave save = new TrainSave();
        save.id = id;
        this.trainsaves.Add(save);
        if (NeedSaveLocal("Train"))
        {
            db.Open(saveData);
            // The row is created idle, with hero 0, time 0 and target 0.
            SQLiteQuery query = new SQLiteQuery(db, "INSERT INTO Train(ID,HeroID,TrainTime,TargetLv,MonsterID)VALUES(?,0,0,0,0)");
            query.Bind(id);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    public void DeleteTrainSave(int id)
    {
        // Removes the slot from memory. The row delete runs even for an unknown id.
        for (int i = 0; i < this.trainsaves.Count; i++)
        {
            if (this.trainsaves[i].id == id)
            {
                this.trainsaves.RemoveAt(i);
                break;
            }
        }
        if (NeedSaveLocal("Train"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "DELETE FROM Train WHERE ID=" + id);
            query.Step();
            query.Release();
            db.Close();
        }
    }

    public int GetCanTrainHeroNum(bool onbattle)
    {
        // Counts heroes below HeroMaxLevel that are not training: only team members when onbattle
        // is true, otherwise every owned hero. Team ids are looked up as owned heroes and their
        // level is read.
        int re = 0;
        if (onbattle)
        {
            for (int i = 0; i < this.account.teamlist.Count; i++)
            {
                if (this.account.teamlist[i] > 0)
                {
                    HeroSave save = GetHeroSave(this.account.teamlist[i]);
                    if (save.lv < GameManager.GetInstance().HeroMaxLevel && !GameManager.savedata.IsOnTrain(save.id))
                    {
                        re++;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < this.herolist.Count; i++)
            {
                if (this.herolist[i].lv < GameManager.GetInstance().HeroMaxLevel && !GameManager.savedata.IsOnTrain(this.herolist[i].id))
                {
                    re++;
                }
            }
        }
        return re;
    }
    //----------------------------国家部分-----------------
    void AddRobTimes()
    {
        // Needs countrysave. Adds one to the rob counter and stores it.
        this.countrysave.robTimes++;
        if (NeedSaveLocal("Country"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Country Set RobTimes=(?)");
            query.Bind(this.countrysave.robTimes);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    void ClearRobTimes()
    {
        this.countrysave.robTimes = 0;
        if (NeedSaveLocal("Country"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Country Set RobTimes=(?)");
            query.Bind(this.countrysave.robTimes);
            query.Step();
            query.Release();
            db.Close();
        }
    }

    /// <summary>
    /// Returns true for a light robbery, which comes every third or fourth call. Counts 0 and 1 add
    /// one and return false. At 2, a coin flip either adds one (to 3) and returns false, or clears
    /// the count and returns true. A count of 3 always clears and returns true. Example from 0:
    /// false, false, then true, or false and then true.
    /// </summary>
    public bool IsRobEnemySlightly()
    {
        if (this.countrysave.robTimes < 2)
        {
            AddRobTimes();
        }
        else if (this.countrysave.robTimes == 2 && UnityEngine.Random.Range(0, 2) == 0)
        {
            AddRobTimes();
        }
        else
        {
            ClearRobTimes();
            return true;
        }
        return false;
    }

    void BeAttackNextDay()
    {
        // Moves the data-init time, and the last AI fight time if it is set, one day back, so
        // later time checks act as if a day had passed.
        this.countrysave.dataInitTime = this.countrysave.dataInitTime.AddDays(-1);
        if (this.countrysave.lastAiFightTime != DateTime.MinValue)
        {
            this.countrysave.lastAiFightTime = this.countrysave.lastAiFightTime.AddDays(-1);
        }
        if (NeedSaveLocal("Country"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Country Set DataInitTime=(?),LastAiFightTime=(?)");
            query.Bind(this.countrysave.dataInitTime.ToString());
            query.Bind(this.countrysave.lastAiFightTime.ToString());
            query.Step();
            query.Release();
            db.Close();
        }
    }
    /// <summary>
    /// 设置主公府野外奖励宝箱奖励情况
    /// </summary>
    /// <param name="boxIndex">是否领取宝箱</param>
    public void UpdateCountryBox(int boxIndex)
    {
        // Ignored until the country record exists.
        if (this.countrysave == null)
            return;
        countrysave.boxIndex = boxIndex;
        if (NeedSaveLocal("Country"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Country Set BoxIndex=(?)");
            query.Bind(this.countrysave.boxIndex);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    public void UpdateCountrySave(CountrySave _save)
    {
        // Replaces countrysave with the given object, then inserts or updates the single Country
        // row. BoxIndex and RobTimes are not part of these statements; they have their own
        // writers.
        this.countrysave = _save;
        if (NeedSaveLocal("Country"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "SELECT * FROM Country");
            // With no row yet, the table is cleared and a row inserted. Otherwise the UPDATE needs
            // no WHERE clause, because the table holds one row.
            if (!query.Step())
            {
                query.Release();
                query = new SQLiteQuery(db, "DELETE FROM Country");
                query.Step();
                query.Release();
                query = new SQLiteQuery(db, "INSERT INTO Country(Lv,CoinMineGetTime,CoinMineMemory,PowerMineGetTime,PowerMineMemory,Exp,CityRefreshTime,CityRefreshMineTime,DataInitTime,HasDiamondMission,LastAiFightTime)VALUES(?,?,?,?,?,?,?,?,?,?,?)");
                query.Bind(_save.lv);
                query.Bind(_save.coinMineGetTime);
                query.Bind(_save.coinMemory);
                query.Bind(_save.powerMineGetTime);
                query.Bind(_save.powerMemory);
                query.Bind(_save.exp);
                query.Bind(_save.cityRefreshTime.ToString());
                query.Bind(_save.cityRefreshMineTime.ToString());
                query.Bind(_save.dataInitTime.ToString());
                query.Bind(_save.hasDiamondMission);
                query.Bind(_save.lastAiFightTime.ToString());
                query.Step();
            }
            else
            {
                query.Release();
                query = new SQLiteQuery(db, "UPDATE Country Set Lv=(?),CoinMineGetTime=(?),CoinMineMemory=(?),PowerMineGetTime=(?),PowerMineMemory=(?),Exp=(?),CityRefreshTime=(?),CityRefreshMineTime=(?),DataInitTime=(?),HasDiamondMission=(?),LastAiFightTime=(?)");
                query.Bind(_save.lv);
                query.Bind(_save.coinMineGetTime);
                query.Bind(_save.coinMemory);
                query.Bind(_save.powerMineGetTime);
                query.Bind(_save.powerMemory);
                query.Bind(_save.exp);
                query.Bind(_save.cityRefreshTime.ToString());
                query.Bind(_save.cityRefreshMineTime.ToString());
                query.Bind(_save.dataInitTime.ToString());
                query.Bind(_save.hasDiamondMission);
                query.Bind(_save.lastAiFightTime.ToString());
                query.Step();
            }
            query.Release();
            db.Close();
        }
    }
    /// <summary>
    /// 增加国家经验
    /// </summary>
    /// <param name="num">经验</param>
    public bool AddCountryExp(int num)
    {
        bool lvup = false;
        // Adds the experience, then levels up as long as the total reaches the current level's
        // upExp and config has a next level, paying out each new level's reward. Example: level 1
        // needs 100 and level 2 needs 200; 50 + 300 = 350 becomes level 2 with 250, then level 3
        // with 50, if level 3 needs more than 50. Returns whether any level was gained.
        CountryMineInfo currentInfo = this.countrysave.GetMineInfo();
        this.countrysave.exp = this.countrysave.exp + num;
        // The loop also stops when config has no entry for the next level, so leftover experience
        // stays at that level until the check below.
        while (this.countrysave.exp >= currentInfo.upExp && GameManager.localdata.GetCountryMineInfo(this.countrysave.lv + 1) != null)
        {
            lvup = true;
            this.countrysave.exp = this.countrysave.exp - currentInfo.upExp;
            this.countrysave.lv = this.countrysave.lv + 1;
            currentInfo = this.countrysave.GetMineInfo();
            Debug.Log("升级~" + this.countrysave.lv);
            GetCountryUpReward(this.countrysave.lv);
        }
        // At the last configured level, experience is set to the upExp of the second-to-last
        // config entry.
        if (this.countrysave.lv >= GameManager.localdata.countryminelist[GameManager.localdata.countryminelist.Count - 1].id)
        {
            Debug.Log("已满级：" + this.countrysave.lv);
            this.countrysave.exp = GameManager.localdata.countryminelist[GameManager.localdata.countryminelist.Count - 2].upExp;
        }
        // Saves the whole record, including the new level and experience.
        UpdateCountrySave(this.countrysave);
        return lvup;
    }

    void GetCountryUpReward(int countryLv)
    {
        // Grants the level's reward list through ToGetReward, with false as its second argument.
        GameManager.GetInstance().ToGetReward(GameManager.localdata.GetCountryMineInfo(countryLv).rewardList, false);
    }

    /// <summary>
    /// 主公府等级加减
    /// </summary>
    /// <param name="up">增加还是减少</param>
    public void CountryLevelUpDown(bool up = true)
    {
        // Moves the country level up or down by one within 1 to 10 and reports each result in
        // NoticePanel. Nothing changes while there is no country record.
        if (countrysave == null)
        {
            NoticePanel.GetInstance().Refresh("主公府还没进去过！", false, null);
            return;
        }
        if (up)
        {
            if (countrysave.lv < 10)
            {
                countrysave.lv++;
                // Reaching level 10 clears the experience before saving.
                if (countrysave.lv == 10)
                    countrysave.exp = 0;
                UpdateCountrySave(countrysave);
                NoticePanel.GetInstance().Refresh("主公府升至" + countrysave.lv + "级", false, null);
            }
            else
            {
                // At level 10 the experience is cleared in memory only; this branch saves nothing.
                countrysave.exp = 0;
                NoticePanel.GetInstance().Refresh("主公府已经10级", false, null);
            }
        }
        else
        {
            // Going down clears the experience and saves.
            if (countrysave.lv > 1)
            {
                countrysave.lv--;
                countrysave.exp = 0;
                UpdateCountrySave(countrysave);
                NoticePanel.GetInstance().Refresh("主公府降至" + countrysave.lv + "级", false, null);
            }
            else
            {
                NoticePanel.GetInstance().Refresh("主公府已经1级", false, null);
            }
        }
    }

    public void AddCountryCoinMineMemory(float num)
    {
        // Handles positive amounts only, and only when a country record exists. The stock is
        // capped at the level's coinMaxMemory: with a cap of 500, a stock of 480 plus 50 gives
        // 500. The collection time is reset to now either way.
        if (num > 0 && countrysave != null)
        {
            CountryMineInfo info = this.countrysave.GetMineInfo();
            this.countrysave.coinMemory = this.countrysave.coinMemory + num;
            if (this.countrysave.coinMemory > info.coinMaxMemory)
            {
                this.countrysave.coinMemory = info.coinMaxMemory;
            }
            this.countrysave.coinMineGetTime = TimeUtil.GetNowTime().ToString();
            if (NeedSaveLocal("Country"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "SELECT * FROM Country");
                // The row is updated only if one exists; a missing row is not created here.
                if (query.Step())
                {
                    UnityEngine.Debug.Log("金币矿产出增加 更新:" + TimeUtil.GetNowTime().ToString() + " coinMineMemory:" + this.countrysave.coinMemory);
                    query.Release();
                    query = new SQLiteQuery(db, "UPDATE Country Set CoinMineMemory=(?),CoinMineGetTime=(?)");
                    query.Bind(this.countrysave.coinMemory);
                    query.Bind(this.countrysave.coinMineGetTime);
                    query.Step();
                }
                query.Release();
                db.Close();
            }
        }
    }

    public void AddCountryPowerMineMemory(float num)
    {
        // Works like the coin mine, with the stock capped at powerMaxMemory.
        if (num > 0 && countrysave != null)
        {
            CountryMineInfo info = this.countrysave.GetMineInfo();
            this.countrysave.powerMemory = this.countrysave.powerMemory + num;
            if (this.countrysave.powerMemory > info.powerMaxMemory)
            {
                this.countrysave.powerMemory = info.powerMaxMemory;
            }
            this.countrysave.powerMineGetTime = TimeUtil.GetNowTime().ToString();
            if (NeedSaveLocal("Country"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "SELECT * FROM Country");
                if (query.Step())
                {
                    UnityEngine.Debug.Log("体力矿产出增加 更新:" + TimeUtil.GetNowTime().ToString() + " powerMineMemory:" + this.countrysave.powerMemory);
                    query.Release();
                    query = new SQLiteQuery(db, "UPDATE Country Set PowerMineMemory=(?),PowerMineGetTime=(?)");
                    query.Bind(this.countrysave.powerMemory);
                    query.Bind(this.countrysave.powerMineGetTime);
                    query.Step();
                }
                query.Release();
                db.Close();
            }
        }
    }

    public int TakeCountryCoinMineMemory()
    {
        // Collects the whole coin stock. The float is truncated, so a stock of 12.7 pays 12 coins
        // through AddCoin and then drops to 0, losing the fraction. Returns the amount paid, or 0
        // when there is nothing to collect or no country record.
        if (this.countrysave != null && this.countrysave.coinMemory > 0)
        {
            int mem = (int)this.countrysave.coinMemory;
            UnityEngine.Debug.Log("收取金币矿 coinMineMemory:" + mem);
            AddCoin(mem);
            this.countrysave.coinMemory = 0;
            this.countrysave.coinMineGetTime = TimeUtil.GetNowTime().ToString();
            if (NeedSaveLocal("Country"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "SELECT * FROM Country");
                if (query.Step())
                {
                    query.Release();
                    query = new SQLiteQuery(db, "UPDATE Country Set CoinMineMemory=(?),CoinMineGetTime=(?)");
                    query.Bind(this.countrysave.coinMemory);
                    query.Bind(this.countrysave.coinMineGetTime);
                    query.Step();
                }
                query.Release();
                db.Close();
            }
            return mem;
        }
        return 0;
    }

    void GoNextDayMine()
    {
        // Sets both mine collection times to this time yesterday, and resets the country panel's
        // first-open flag and last get time, so the panel acts as if a day has passed.
        if (this.countrysave != null)
        {
            this.countrysave.coinMineGetTime = TimeUtil.GetNowTime().AddDays(-1).ToString();
            this.countrysave.powerMineGetTime = TimeUtil.GetNowTime().AddDays(-1).ToString();
            if (NeedSaveLocal("Country"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "SELECT * FROM Country");
                if (query.Step())
                {
                    query.Release();
                    query = new SQLiteQuery(db, "UPDATE Country Set CoinMineGetTime=(?),PowerMineGetTime=(?)");
                    query.Bind(this.countrysave.coinMineGetTime);
                    query.Bind(this.countrysave.powerMineGetTime);
                    query.Step();
                }
                query.Release();
                db.Close();
            }
            CountryPanel.isFirstOpen = true;
            CountryPanel.GetInstance().lastGetTime = System.DateTime.MinValue;
        }
    }

    public int TakeCountryPowerMineMemory()
    {
        if (this.countrysave != null && this.countrysave.powerMemory > 0)
        {
            // Collects the power stock the same way and pays it through AddPower, so 12.7 pays 12.
            int mem = (int)this.countrysave.powerMemory;
            UnityEngine.Debug.Log("收取体力矿 powerMineMemory:" + mem);
            AddPower(mem, false, false);
            this.countrysave.powerMemory = 0;
            this.countrysave.powerMineGetTime = TimeUtil.GetNowTime().ToString();
            if (NeedSaveLocal("Country"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "SELECT * FROM Country");
                if (query.Step())
                {
                    query.Release();
                    query = new SQLiteQuery(db, "UPDATE Country Set PowerMineMemory=(?),PowerMineGetTime=(?)");
                    query.Bind(this.countrysave.powerMemory);
                    query.Bind(this.countrysave.powerMineGetTime);
                    query.Step();
                }
                query.Release();
                db.Close();
            }
            return mem;
        }
        return 0;
    }

    /// <summary>
    /// 根据唯一ID来查询并获取任务
    /// </summary>
    /// <param name="id">Identifier.</param>
    public CountryMissionSave GetCountryMissionSaveById(int id)
    {
        // Linear search by the mission's id.
        for (int i = 0; i < this.countrymissionsaves.Count; i++)
        {
            if (this.countrymissionsaves[i].id == id)
            {
                return this.countrymissionsaves[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 根据index来查询并获取任务
    /// </summary>
    /// <param name="index">Index.</param>
    public CountryMissionSave GetCountryMissionSaveByIndex(int index)
    {
        // Linear search by position index, the key that saveCountryMission and the row updates
        // use.
        for (int i = 0; i < this.countrymissionsaves.Count; i++)
        {
            if (this.countrymissionsaves[i].index == index)
            {
                return this.countrymissionsaves[i];
            }
        }
        return null;
    }

    public void DeleteCountryMission()
    {
        // Handles only the mission at index 1. Its first hero slot becomes 0, its begin time
        // MinValue and its state 0, and the row is rewritten. heroIdList must hold at least one
        // entry.
        CountryMissionSave save = GetCountryMissionSaveByIndex(1);
        if (save == null)
        {
            return;
        }
        HeroSave hs = GetHeroSave(save.heroIdList[0]);
        save.heroIdList[0] = 0;
        save.beginTime = System.DateTime.MinValue;
        save.state = 0;
        if (NeedSaveLocal("CountryMission"))
        {
            db.Open(saveData);
            // The row is matched on Inde, the mission's position, and every column is rewritten.
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE  CountryMission Set ID=(?),HeroId=(?),BeginTime=(?),HadGet=(?),Inde=(?) WHERE Inde=" + save.index);
            query.Bind(save.id);
            string heroids = string.Empty;
            for (int j = 0; j < save.heroIdList.Count; j++)
            {
                if (heroids != string.Empty)
                {
                    heroids += ",";
                }
                heroids += save.heroIdList[j];
            }
            // An empty hero list is stored as "0", which LoadSaveData reads back as no heroes.
            if (heroids == string.Empty)
            {
                heroids = "0";
            }
            query.Bind(heroids);
            query.Bind(save.beginTime.ToString());
            query.Bind(save.state);
            query.Bind(save.index);
            query.Step();
            query.Release();
            db.Close();
        }
    }


    public void GoNextCountryMission()
    {
        // For each mission in state 1, the begin time moves back one day, so missions in progress
        // look a day older.
        for (int i = 0; i < this.countrymissionsaves.Count; i++)
        {
            if (this.countrymissionsaves[i].state == 1)
            {
                if (NeedSaveLocal("CountryMission"))
                {
                    db.Open(saveData);
                    SQLiteQuery query = new SQLiteQuery(db, "UPDATE CountryMission Set BeginTime =(?) Where ID =" + this.countrymissionsaves[i].id);
                    this.countrymissionsaves[i].beginTime = this.countrymissionsaves[i].beginTime.AddDays(-1);
                    query.Bind(this.countrymissionsaves[i].beginTime.ToString());
                    query.Step();
                    query.Release();
                    db.Close();
                }
            }
        }
    }
    /// <summary>
    /// 保存任务
    /// </summary>
    /// <param name="_save">Save.</param>
    public void saveCountryMission(CountryMissionSave _save)
    {
        // Upsert keyed by index, not by id. A new index is appended and inserted. An existing one
        // gets every field copied, and its row, matched on Inde, is rewritten.
        CountryMissionSave save = GetCountryMissionSaveByIndex(_save.index);
        if (save == null)
        {
            this.countrymissionsaves.Add(_save);
            if (NeedSaveLocal("CountryMission"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "INSERT INTO CountryMission(ID,HeroId,BeginTime,HadGet,Inde)  VALUES(?,?,?,?,?)");
                query.Bind(_save.id);
                string heroids = string.Empty;
                for (int i = 0; i < _save.heroIdList.Count; i++)
                {
                    if (heroids != string.Empty)
                    {
                        heroids += ",";
                    }
                    heroids += _save.heroIdList[i];
                }
                if (heroids == string.Empty)
                {
                    heroids = "0";
                }
                query.Bind(heroids);
                query.Bind(_save.beginTime.ToString());
                query.Bind(_save.state);
                query.Bind(_save.index);
                query.Step();
                query.Release();
                db.Close();
            }
        }
        else
        {
            save.id = _save.id;
            // The stored mission now points to the caller's list object itself, so later changes
            // to that list show in both.
            save.heroIdList = _save.heroIdList;
            save.beginTime = _save.beginTime;
            save.state = _save.state;
            save.index = _save.index;
            if (NeedSaveLocal("CountryMission"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "UPDATE  CountryMission Set ID=(?),HeroId=(?),BeginTime=(?),HadGet=(?),Inde=(?) WHERE Inde=" + save.index);
                query.Bind(_save.id);
                string heroids = string.Empty;
                for (int i = 0; i < _save.heroIdList.Count; i++)
                {
                    if (heroids != string.Empty)
                    {
                        heroids += ",";
                    }
                    heroids += _save.heroIdList[i];
                }
                if (heroids == string.Empty)
                {
                    heroids = "0";
                }
                query.Bind(heroids);
                query.Bind(_save.beginTime.ToString());
                query.Bind(_save.state);
                query.Bind(_save.index);
                query.Step();
                query.Release();
                db.Close();
            }
        }
    }

    /// <summary>
    /// A hero counts as busy only for missions whose state is above 0; id 0 never matches.
    /// </summary>
    public bool IsOnCountryMission(int id)
    {
        for (int i = 0; i < this.countrymissionsaves.Count; i++)
        {
            if (this.countrymissionsaves[i].state > 0)
            {
                for (int j = 0; j < this.countrymissionsaves[i].heroIdList.Count; j++)
                {
                    if (id > 0 && this.countrymissionsaves[i].heroIdList[j] == id)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public bool SendHeroToCountryMission(CountryMissionSave _save, List<int> heroids)
    {
        // Only a free mission, state 0, accepts heroes. Otherwise the call logs and returns false.
        if (_save.state != 0)
        {
            UnityEngine.Debug.Log("派遣失败 任务状态：" + _save.state);
            return false;
        }
        for (int i = 0; i < heroids.Count; i++)
        {
            // Heroes in the team are taken out of their slots, but only after the country guide
            // has finished; during the guide they keep their slots.
            if (heroids[i] > 0)
            {
                int pos = GameManager.savedata.IsOnBattle(heroids[i]);
                if (pos > 0)
                {
                    if (GuideCountry.GetInstance().guideOver)
                    {
                        GameManager.savedata.SetHeroOffByPos(pos);
                    }
                }
            }
        }
        // The mission keeps the caller's list object, switches to state 1, and is saved through
        // saveCountryMission.
        _save.heroIdList = heroids;
        _save.state = 1;
        saveCountryMission(_save);
        return true;
    }

    //--------特殊交战保存数据--------
    /// <summary>
    /// 获得特殊交战数据
    /// </summary>
    /// <returns>The country special fight by identifier.</returns>
    /// <param name="id">Identifier.</param>
    public CountrySpecialFightSave GetCountrySpecialFightById(int id)
    {
        // Linear search by id; returns null when the id is absent.
        for (int i = 0; i < this.countryspecialfightsaves.Count; i++)
        {
            if (this.countryspecialfightsaves[i].id == id)
            {
                return this.countryspecialfightsaves[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 获得特殊交战某个等级的数量
    /// </summary>
    /// <returns>The special fight by identifier.</returns>
    /// <param name="type">Identifier.</param>
    public int GetSpecialTypeCount(int type)
    {
        // Counts the stored special fights whose config entry has the given type.
        int re = 0;
        for (int i = 0; i < this.countryspecialfightsaves.Count; i++)
        {
            if (this.countryspecialfightsaves[i].GetInfo().type == type)
            {
                re++;
            }
        }
        return re;
    }

    /// <summary>
    /// 获得特殊交战数据
    /// </summary>
    /// <returns>The country special fight by identifier.</returns>
    /// <param name="city">City.</param>
    public CountrySpecialFightSave GetCountrySpecialFightByCity(int city)
    {
        // Finds a special fight by its city position id.
        for (int i = 0; i < this.countryspecialfightsaves.Count; i++)
        {
            if (this.countryspecialfightsaves[i].specialcityPositionID == city)
            {
                return this.countryspecialfightsaves[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 清空所有特殊交战数据
    /// </summary>
    public void ClearCountrySpecialFightSave()
    {
        // Clears memory in every mode and the table in the normal mode. RefreshDay calls this each
        // day when a country record exists.
        this.countryspecialfightsaves.Clear();
        if (NeedSaveLocal("CountrySpecialFight"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "DELETE FROM CountrySpecialFight");
            query.Step();
            query.Release();
            db.Close();
        }
    }

    /// <summary>
    /// 保存特殊交战数据
    /// </summary>
    /// <param name="_save">Save.</param>
    public void SaveCountrySpecialFightSave(CountrySpecialFightSave _save)
    {
        // Upsert keyed by id. A new id appends and inserts. A known id copies specialid, city and
        // bad onto the stored record and updates the row.
        CountrySpecialFightSave save = GetCountrySpecialFightById(_save.id);
        if (save == null)
        {
            this.countryspecialfightsaves.Add(_save);
            if (NeedSaveLocal("CountrySpecialFight"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "INSERT INTO CountrySpecialFight(ID,SpecialId,SpecialCity,Bad)  VALUES(?,?,?,?)");
                query.Bind(_save.id);
                query.Bind(_save.specialid);
                query.Bind(_save.specialcityPositionID);
                query.Bind(_save.bad);
                query.Step();
                query.Release();
                db.Close();
            }
        }
        else
        {
            save.specialid = _save.specialid;
            save.specialcityPositionID = _save.specialcityPositionID;
            save.bad = _save.bad;
            if (NeedSaveLocal("CountrySpecialFight"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "UPDATE CountrySpecialFight Set SpecialId=(?),SpecialCity=(?),Bad=(?) WHERE ID=" + _save.id);
                query.Bind(_save.specialid);
                query.Bind(_save.specialcityPositionID);
                query.Bind(_save.bad);
                query.Step();
                query.Release();
                db.Close();
            }
        }
    }


    //--------城池保存数据---------
    /// <summary>
    /// 获得城池保存信息
    /// </summary>
    /// <returns>The country fight by identifier.</returns>
    /// <param name="id">Identifier.</param>
    public CountryFightSave GetCountryFightSaveById(int id)
    {
        // Linear search by the city save id.
        for (int i = 0; i < this.countryfightsaves.Count; i++)
        {
            if (this.countryfightsaves[i].id == id)
            {
                return this.countryfightsaves[i];
            }
        }
        return null;
    }


    /// <summary>
    /// 获得cityid的战斗信息
    /// </summary>
    /// <returns>The country fight save by city.</returns>
    /// <param name="cityid">Cityid.</param>
    public CountryFightSave GetCountryFightSaveByCity(int cityid)
    {
        // Finds the city save that occupies a given city id.
        for (int i = 0; i < this.countryfightsaves.Count; i++)
        {
            if (this.countryfightsaves[i].city == cityid)
            {
                return this.countryfightsaves[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 保存城池数据
    /// </summary>
    /// <param name="_save">Save.</param>
    public void SaveCountryFightSave(CountryFightSave _save)
    {
        // Upsert keyed by id. An existing save gets every field copied, and then its row is
        // updated.
        if (GetCountryFightSaveById(_save.id) == null)
        {
            this.countryfightsaves.Add(_save);
            if (NeedSaveLocal("CountryFight"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "INSERT INTO CountryFight(ID,PlayerId,City,Lv,Exp,Coin,Power,Bad,CoinGetTime,PowerGetTime,StrengthLv)  VALUES(?,?,?,?,?,?,?,?,?,?,?)");
                query.Bind(_save.id);
                query.Bind(_save.playerid);
                query.Bind(_save.city);
                query.Bind(_save.lv);
                query.Bind(_save.exp);
                query.Bind(_save.coin);
                query.Bind(_save.power);
                query.Bind(_save.bad);
                query.Bind(_save.coinGetTime.ToString());
                query.Bind(_save.powerGetTime.ToString());
                query.Bind(_save.strengthlv);
                query.Step();
                query.Release();
                db.Close();
            }
        }
        else
        {
            // The stored object may be the argument itself, and then these copies change nothing.
            CountryFightSave save = GetCountryFightSaveById(_save.id);
            save.id = _save.id;
            save.playerid = _save.playerid;
            save.city = _save.city;
            save.lv = _save.lv;
            save.exp = _save.exp;
            save.coin = _save.coin;
            save.power = _save.power;
            save.bad = _save.bad;
            save.coinGetTime = _save.coinGetTime;
            save.powerGetTime = _save.powerGetTime;
            save.strengthlv = _save.strengthlv;
            if (NeedSaveLocal("CountryFight"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "UPDATE CountryFight Set PlayerId=(?),City=(?),Lv=(?),Exp=(?),Coin=(?),Power=(?),Bad=(?),CoinGetTime=(?),PowerGetTime=(?),StrengthLv=(?) WHERE ID=" + save.id);
                query.Bind(save.playerid);
                query.Bind(save.city);
                query.Bind(save.lv);
                query.Bind(save.exp);
                query.Bind(save.coin);
                query.Bind(save.power);
                query.Bind(save.bad);
                query.Bind(save.coinGetTime.ToString());
                query.Bind(save.powerGetTime.ToString());
                query.Bind(save.strengthlv);
                query.Step();
                query.Release();
                db.Close();
            }
        }
    }

    /// <summary>
    /// 交战成功 破坏了据点
    /// </summary>
    /// <returns>The special fight success.</returns>
    /// <param name="id">Identifier.</param>
    public List<Reward> CountrySpecialFightSuccess(int id)
    {
        // Marks the stronghold as destroyed, saves it and returns its configured rewards. The id
        // must exist.
        CountrySpecialFightSave save = GetCountrySpecialFightById(id);
        save.bad = 1;
        SaveCountrySpecialFightSave(save);
        return save.GetInfo().rewardList;
    }

    /// <summary>
    /// 交战成功 破坏了城池
    /// </summary>
    /// <returns>The fight success.</returns>
    /// <param name="id">Identifier.</param>
    public List<Reward> CountryFightSuccess(int id)
    {
        // Returns null for an unknown or already destroyed city. Otherwise each resource of at
        // least 1 loses robRate of its amount, and at least 1 unit. Example: coin 57.5 with
        // robRate 0.1 loses 5 and pays 5; coin 5 with robRate 0.1 gives 0, which is raised to 1.
        CountryFightSave save = GetCountryFightSaveById(id);
        List<Reward> re = new List<Reward>();
        if (save == null || save.bad == 1)
        {
            UnityEngine.Debug.Log("该城池已被破坏");
            return null;
        }
        if (save.coin >= 1)
        {
            int result = (int)(save.coin * save.robRate);
            if (result == 0)
                result = 1;
            save.coin = save.coin - result;
            Reward rcoin = new Reward(RewardType.Coin, 0, result);
            re.Add(rcoin);
        }
        if (save.power >= 1)
        {
            int result = (int)(save.power * save.robRate);
            if (result == 0)
                result = 1;
            save.power = save.power - result;
            Reward rpower = new Reward(RewardType.Power, 0, result);
            re.Add(rpower);
        }
        // The city is marked as destroyed and saved before the report is made.
        save.bad = 1;
        SaveCountryFightSave(save);

        CountryFightRecordSave cfrs = new CountryFightRecordSave();
        // An id of 0 lets AddCountryFightRecord assign the next free id.
        cfrs.id = 0;
        cfrs.playerid = save.playerid;
        cfrs.recordType = 0;
        cfrs.fightTime = TimeUtil.GetNowTime();
        for (int i = 0; i < re.Count; i++)
        {
            if (re[i].type == RewardType.Coin)
            {
                cfrs.robbedCoin = re[i].count;
            }
            else if (re[i].type == RewardType.Power)
            {
                cfrs.robbedPower = re[i].count;
            }
        }
        // Experience worth 5% of the upExp for the city's level goes to the front of the list, so
        // an upExp of 1000 gives 50. Coin and power follow if any were taken.
        re.Insert(0, new Reward(RewardType.Exp, 0, (int)(GameManager.localdata.GetCountryMineInfo(save.lv).upExp * 0.05f)));
        AddCountryFightRecord(cfrs);
        return re;
    }

    //---------战报记录---------
    /// <summary>
    /// 获得战报数据
    /// </summary>
    /// <returns>The country fight record save.</returns>
    /// <param name="id">Identifier.</param>
    public CountryFightRecordSave GetCountryFightRecordSave(int id)
    {
        // Linear search by record id.
        for (int i = 0; i < this.countryfightrecordsaves.Count; i++)
        {
            if (this.countryfightrecordsaves[i].id == id)
            {
                return this.countryfightrecordsaves[i];
            }
        }
        return null;
    }

    void GoNextDayFightRecord()
    {
        // Moves every report one day back. The connection is opened once around the whole loop,
        // and NeedSaveLocal is asked per record, so outside the normal mode the name is handed to
        // the upload once per report.
        db.Open(saveData);
        for (int i = 0; i < this.countryfightrecordsaves.Count; i++)
        {
            this.countryfightrecordsaves[i].fightTime = this.countryfightrecordsaves[i].fightTime.AddDays(-1);
            if (NeedSaveLocal("CountryFightRecord"))
            {
                SQLiteQuery query = new SQLiteQuery(db, "UPDATE CountryFightRecord Set FightTime=(?) WHERE ID=" + this.countryfightrecordsaves[i].id);
                query.Bind(this.countryfightrecordsaves[i].fightTime.ToString());
                query.Step();
                query.Release();
            }
        }
        db.Close();
    }
    /// <summary>
    /// 保存战报信息
    /// </summary>
    /// <param name="_save">Save.</param>
    public void saveCountryFightRecord(CountryFightRecordSave _save)
    {
        // Upsert keyed by id. A new id appends and inserts; a known one gets its fields copied and
        // its row updated.
        if (GetCountryFightRecordSave(_save.id) == null)
        {
            this.countryfightrecordsaves.Add(_save);
            if (NeedSaveLocal("CountryFightRecord"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "INSERT INTO CountryFightRecord(ID,PlayerId,RecordType,FightTime,RobbedCoin,RobbedPower)  VALUES(?,?,?,?,?,?)");
                query.Bind(_save.id);
                query.Bind(_save.playerid);
                query.Bind(_save.recordType);
                query.Bind(_save.fightTime.ToString());
                query.Bind(_save.robbedCoin);
                query.Bind(_save.robbedPower);
                query.Step();
                query.Release();
                db.Close();
            }
        }
        else
        {
            CountryFightRecordSave save = GetCountryFightRecordSave(_save.id);
            save.playerid = _save.playerid;
            save.recordType = _save.recordType;
            save.fightTime = _save.fightTime;
            save.robbedCoin = _save.robbedCoin;
            save.robbedPower = _save.robbedPower;
            if (NeedSaveLocal("CountryFightRecord"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "UPDATE CountryFightRecord Set PlayerId=(?),RecordType=(?),FightTime=(?),RobbedCoin=(?),RobbedPower=(?) WHERE ID=" + save.id);
                query.Bind(save.playerid);
                query.Bind(save.recordType);
                query.Bind(save.fightTime.ToString());
                query.Bind(save.robbedCoin);
                query.Bind(save.robbedPower);
                query.Step();
                query.Release();
                db.Close();
            }
        }
    }
    /// <summary>
    /// 删除战报
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void DeleteCountryFightRecord(int id)
    {
        // Removes the first record with the id, along with its row when writing locally. An
        // unknown id changes nothing.
        for (int i = 0; i < this.countryfightrecordsaves.Count; i++)
        {
            if (this.countryfightrecordsaves[i].id == id)
            {
                this.countryfightrecordsaves.RemoveAt(i);
                if (NeedSaveLocal("CountryFightRecord"))
                {
                    db.Open(saveData);
                    SQLiteQuery query = new SQLiteQuery(db, "DELETE FROM CountryFightRecord WHERE ID=(?)");
                    query.Bind(id);
                    query.Step();
                    query.Release();
                    db.Close();
                }
                return;
            }
        }
    }
    /// <summary>
    /// 保存掠夺记录
    /// </summary>
    /// <param name="_save">Save.</param>
    public void AddCountryFightRecord(CountryFightRecordSave _save)
    {
        // The highest and lowest ids are found before saving. An id of 0 receives the highest plus
        // 1, and once more than 20 reports exist the lowest one is deleted. Example: with ids 1 to
        // 20 stored, the new report gets 21, the count reaches 21 and report 1 is removed. minid
        // comes from the old list, so the new report is never the one deleted.
        int maxid = 0;
        int minid = 0;
        for (int i = 0; i < this.countryfightrecordsaves.Count; i++)
        {
            if (this.countryfightrecordsaves[i].id > maxid)
            {
                maxid = this.countryfightrecordsaves[i].id;
            }
            if (minid == 0 || this.countryfightrecordsaves[i].id < minid)
            {
                minid = this.countryfightrecordsaves[i].id;
            }
        }
        if (_save.id == 0)//极少数情况可能更新战报数据库导致ID大于0
        {
            _save.id = maxid + 1;
        }
        saveCountryFightRecord(_save);
        if (this.countryfightrecordsaves.Count > 20)
        {
            DeleteCountryFightRecord(minid);
        }
    }

    /// <summary>
    /// 掠夺后保存掠夺信息，AI按照百分比减少
    /// </summary>
    /// <param name="ai">Ai.</param>
    /// <param name="robRate">领土威胁度.</param>
    public CountryFightRecordSave CountryBeRobbedByAI(AiInfo ai, float robRate)
    {
        // The share taken is a random value between robRate and robRate + 0.05, or exactly 0.2
        // when robRate is 0.2 or more.
        float result = UnityEngine.Random.Range(robRate, robRate + 0.05f);
        if (robRate >= 0.2f)
        {
            result = 0.2f;
        }
        // No robbery happens when the power loss would be 2 or less, and null is returned.
        if ((int)(this.countrysave.powerMemory * result) <= 2)
        {
            return null;
        }
        CountryFightRecordSave cfrs = new CountryFightRecordSave();
        cfrs.id = 0;
        cfrs.playerid = ai.id;
        cfrs.recordType = (int)RecordType.AI;
        cfrs.fightTime = TimeUtil.GetNowTime();
        // When a last-online time is known, the report time is moved back by a random number of
        // whole minutes within the time spent offline.
        if (CountryPanel.GetInstance().LastOnlieTime != System.DateTime.MinValue)
        {
            TimeSpan ts = TimeUtil.GetNowTime() - CountryPanel.GetInstance().LastOnlieTime;
            if (ts.TotalMinutes > 0)
            {
                int randmin = UnityEngine.Random.Range(0, (int)ts.TotalMinutes);
                cfrs.fightTime = TimeUtil.GetNowTime().AddMinutes(-randmin);
            }
        }
        // Both losses are truncated to whole units. Example: coin 500, power 100 and a share of
        // 0.12 take 60 coin and 12 power, leaving 440 and 88.
        cfrs.robbedCoin = (int)(this.countrysave.coinMemory * result);
        cfrs.robbedPower = (int)(this.countrysave.powerMemory * result);

        AddCountryFightRecord(cfrs);
        this.countrysave.coinMemory = this.countrysave.coinMemory - cfrs.robbedCoin;
        this.countrysave.powerMemory = this.countrysave.powerMemory - cfrs.robbedPower;

        // The report is stored first, and then the reduced stocks are saved with the whole country
        // record.
        UpdateCountrySave(this.countrysave);
        return cfrs;
    }
    /// <summary>
    /// AI被掠夺后反击
    /// </summary>
    /// <param name="id">Identifier.</param>
    public List<Reward> CountryRobbedBeatBack(int id)
    {
        // Only an AI robbery report can be avenged. Pays back the robbed coin and power, plus
        // experience worth 5% of the upExp at the AI's country level, placed first in the list.
        // The report then becomes a revenge report, so a second call is refused. The id must
        // exist.
        CountryFightRecordSave save = GetCountryFightRecordSave(id);
        if (save.recordType != (int)RecordType.AI)
        {
            Debug.LogError("复仇错误：recordType：" + save.recordType);
            return null;
        }
        List<Reward> re = new List<Reward>();
        Reward reward = new Reward(RewardType.Coin, 0, save.robbedCoin);
        re.Add(reward);
        reward = new Reward(RewardType.Power, 0, save.robbedPower);
        re.Add(reward);
        re.Insert(0, new Reward(RewardType.Exp, 0, (int)(GameManager.localdata.GetCountryMineInfo(save.GetAiInfo().countryLv).upExp * 0.05f)));
        save.recordType = (int)RecordType.Revenge;
        saveCountryFightRecord(save);
        return re;
    }

    private byte[] DatabaseData(string path)
    {
        byte[] bytes = null;
        // Loops until the WWW request finishes, which blocks the calling thread, then returns the
        // downloaded bytes.
        WWW www = new WWW(path);
        while (!www.isDone)
        {

        }
        bytes = www.bytes;
        return bytes;
    }
    /// <summary>
    /// Bundles the date path.
    /// </summary>
    /// <returns>The date path.</returns>
    /// <param name="filename">Filename.</param>
    public string BundleDatePath(string filename)
    {
        string filepath = string.Empty;
        // Builds the path of a file in streaming assets, the folder shipped with the build.
        filepath = Path.Combine(Application.streamingAssetsPath, filename);
        return filepath;
    }
    /// <summary>
    /// Lives the database path.
    /// </summary>
    /// <returns>The database path.</returns>
    /// <param name="filename">Filename.</param>
    public string LiveDatabasePath(string filename)
    {
        if (persistendatapath != string.Empty)
            return persistendatapath + "/sgry/" + filename;
        return Application.persistentDataPath + "/sgry/" + filename;
    }

    public void InsertPayStr(paystrInfo info)
    {
        try
        {
            // An order already in the list is ignored, so each order id is kept once. A new order
            // is inserted with Count 0 whatever its in-memory count, and always locally. Errors
            // are only logged.
            for (int i = 0; i < this.paystrList.Count; i++)
            {
                if (this.paystrList[i].orderid == info.orderid)
                    return;
            }
            this.paystrList.Add(info);
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "INSERT INTO PayStrList(OrderIDStr,PropID,Count)  VALUES(?,?,0)");
            query.Bind(info.orderid);
            query.Bind(info.propid);
            query.Step();
            query.Release();
            db.Close();
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    public void DeletePayStr(string order)
    {

        // Removes the order from memory and, only if it was found there, from the table.
        bool exist = false;
        for (int i = 0; i < this.paystrList.Count; i++)
        {
            if (this.paystrList[i].orderid == order)
            {
                this.paystrList.RemoveAt(i);
                exist = true;
                break;
            }
        }
        if (!exist)
        {
            return;
        }
        db.Open(saveData);
        SQLiteQuery query = new SQLiteQuery(db, "DELETE FROM PayStrList WHERE OrderIDStr=(?)");
        query.Bind(order);
        query.Step();
        query.Release();
        db.Close();
    }


    public void UpdatePayStatus(string order, bool send)
    {

        // Changes only the in-memory send flag, since the table has no column for it. The entry is
        // replaced by a new object that carries the same order, prop and count.
        for (int i = 0; i < this.paystrList.Count; i++)
        {
            if (this.paystrList[i].orderid == order)
            {
                UnityEngine.Debug.Log("修改验证订单状态找到");
                paystrInfo info = new paystrInfo();
                info.orderid = order;
                info.propid = this.paystrList[i].propid;
                info.count = this.paystrList[i].count;
                info.hasSendMessage = send;
                this.paystrList.RemoveAt(i);
                this.paystrList.Insert(i, info);
                break;
            }
        }
    }

    public void UpdatePayStr(string order, int count)
    {   
        // Looks up the order. When no order matches, the fresh paystrInfo created here is used,
        // and the method returns if that object's propid is empty.
        paystrInfo info = new paystrInfo();
        for (int i = 0; i < this.paystrList.Count; i++)
        {
            if (this.paystrList[i].orderid == order)
            {
                info = this.paystrList[i];
                break;
            }
        }

        if (info.propid == string.Empty)
        {
            return;
        }
        // Once the counter would pass 2, the order's row is deleted and its in-memory entry gets
        // count 100; otherwise the new total is stored. Example: a count of 1 plus 2 is 3, so the
        // row is deleted; a count of 0 plus 1 is stored as 1.
        if (info.count + count > 2)
        {
            for (int i = 0; i < this.paystrList.Count; i++)
            {
                if (this.paystrList[i].orderid == info.orderid)
                {
                    paystrInfo pinfo = new paystrInfo();
                    pinfo.orderid = info.orderid;
                    pinfo.propid = info.propid;
                    pinfo.count = 100;
                    this.paystrList.RemoveAt(i);
                    this.paystrList.Insert(i, pinfo);
                    break;
                }
            }
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "DELETE FROM PayStrList WHERE OrderIDStr=(?)");
            query.Bind(info.orderid);
            query.Step();
            query.Release();
            db.Close();
        }
        else
        {
            for (int i = 0; i < this.paystrList.Count; i++)
            {
                if (this.paystrList[i].orderid == info.orderid)
                {
                    paystrInfo pinfo = new paystrInfo();
                    pinfo.orderid = info.orderid;
                    pinfo.propid = info.propid;
                    pinfo.count = info.count + count;
                    this.paystrList.RemoveAt(i);
                    this.paystrList.Insert(i, pinfo);
                    break;
                }
            }
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE PayStrList SET Count=(?) WHERE OrderIDStr=(?)");
            query.Bind(info.count + count);
            query.Bind(info.orderid);
            query.Step();
            query.Release();
            db.Close();
        }
    }



    /// <summary>
    /// 按武将品质抽取武将
    /// </summary>
    /// <returns>随机结果</returns>
    /// <param name="qua">Qua.</param>
    public Reward PubHeroByQuality(Quality qua, SoldierType type = SoldierType.All)
    {
        // Picks a random hero id of the given quality, and of the given soldier type unless it is
        // All, among heroes not already at 5 stars. Returns a one-piece hero Reward and grants
        // nothing. Returns null when config has no such hero or all of them are at 5 stars.
        UnityEngine.Debug.Log("招募Quality：" + qua.ToString());
        List<HeroInfo> heroinfolist = null;
        if (type == SoldierType.All)
        {
            heroinfolist = GameManager.localdata.GetHeroInfoByQuality(qua);
        }
        else
        {
            heroinfolist = GameManager.localdata.GetHeroInfoByQuality(qua, type);
        }
        if (heroinfolist.Count == 0)
        {
            UnityEngine.Debug.LogError("没有该品质的英雄:" + qua.ToString());
            return null;
        }
        // The loop runs backwards so that RemoveAt does not skip the entry that moves into the
        // removed index.
        for (int i = (heroinfolist.Count - 1); i >= 0; i--)
        {
            HeroSave hsave = GetHeroSave(heroinfolist[i].id);
            if (hsave != null && hsave.star >= 5)
            {
                heroinfolist.RemoveAt(i);
            }
        }
        if (heroinfolist.Count == 0)
        {
            Debug.Log("PubHeroByQuality null qua:" + qua);
            return null;
        }
        // Random.Range with int arguments excludes its upper bound, so every index from 0 to Count
        // - 1 can be chosen.
        int index = UnityEngine.Random.Range(0, heroinfolist.Count);
        int heroid = heroinfolist[index].id;
        Reward re = new Reward(RewardType.Hero, heroid, 1);
        Debug.Log("招募到：id:" + heroid + " Quality:" + heroinfolist[index].quality + " name:" + heroinfolist[index].name);
        return re;
    }


    /// <summary>
    /// 获得某个英雄的信息，如果已有，就给武将进阶，进阶最高为5星。如果没有，就添加新武将
    /// </summary>
    /// <returns>The food by identifier.</returns>
    /// <param name="id">Identifier.</param>
    public HeroSave GetHeroByID(int id, int count = 1)
    {
        // An unowned hero is added with count stars and is not placed in the team; an owned hero
        // gains count stars. Returns the stored hero afterwards.
        if (GetHeroSave(id) == null)
        {
            AddHeroSaveById(id, false, count, false);
        }
        else
        {
            UpAddStepHero(id, count);
        }
        return GetHeroSave(id);
    }
    /// <summary>
    /// 进阶英雄
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="num">Count.</param>
    private void UpAddStepHero(int id, int num)
    {
        // Adds num stars, capped at 5 with a warning, so 4 + 3 gives 5. The row is updated only if
        // it exists.
        HeroSave herosave = GetHeroSave(id);
        if (herosave != null)
        {
            herosave.star += num;
            if (herosave.star > 5)
            {
                Debug.LogWarning("UpAddStepHero star>5,id:" + id + " num:" + num);
                herosave.star = 5;
            }
            if (NeedSaveLocal("Hero"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "SELECT * FROM Hero WHERE ID=" + herosave.id);
                if (query.Step())
                {
                    query.Release();
                    query = new SQLiteQuery(db, "UPDATE Hero Set Star=(?) WHERE ID=" + herosave.id);
                    query.Bind(herosave.star);
                    query.Step();
                }
                query.Release();
                db.Close();
            }
        }
    }
    /// <summary>
    /// 获得所有武将碎片。武将碎片-商店购买-美人
    /// </summary>
    public void GetAllHeroPiece()
    {
        // Gives 37 pieces of every usable hero in config and composes each one at once.
        for (int i = 0; i < GameManager.localdata.herolist.Count; i++)
        {
            if (GameManager.localdata.herolist[i].canuse)
            {
                AddHeroPiece(GameManager.localdata.herolist[i].id, 37);
                HeroPieceCompose(GameManager.localdata.herolist[i].id);
            }
        }
    }
    /// <summary>
    /// 转化碎片。同时添加物品-美人
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void ClearHeroPiece(int id)
    {
        // Sets the piece count to 0, and logs an error when no pieces record exists.
        if (GetHeroPieceSave(id) == null)
        {
            UnityEngine.Debug.LogError("没有武将碎片怎么调用了转化？");
            return;
        }
        else
        {
            for (int i = 0; i < this.heropiecesaves.Count; i++)
            {
                if (this.heropiecesaves[i].id == id)
                {
                    this.heropiecesaves[i].count = 0;
                    if (NeedSaveLocal("HeroPiece"))
                    {
                        db.Open(saveData);
                        SQLiteQuery query = new SQLiteQuery(db, "UPDATE HeroPiece Set Count=0 WHERE ID=" + id);
                        query.Step();
                        query.Release();
                        db.Close();
                    }
                    break;
                }
            }
        }
    }

    public HeroPieceSave AddHeroPiece(int id, int count)
    {
        // A hero's first piece record may be marked new, which also lights the bag red point. That
        // happens only while the player owns 4 heroes or fewer and the amount differs from the
        // full compose cost for the hero's current stars, or 0 stars when unowned. Later additions
        // just raise the count. isNew is not stored in the table.
        if (GetHeroPieceSave(id) == null)
        {
            HeroPieceSave save = new HeroPieceSave();
            if (this.herolist.Count <= 4)
            {
                HeroSave heroSave = GetHeroSave(id);
                HeroInfo heroInfo = GameManager.localdata.GetHeroInfo(id);
                if ((heroSave != null && count != GameManager.localdata.GetComposeAllCount(heroInfo.quality, heroSave.star)) || (heroSave == null && count != GameManager.localdata.GetComposeAllCount(heroInfo.quality, 0)))
                {
                    save.isNew = true;
                    BagPanel.GetInstance().heroPieceRedPoint = true;
                }
            }

            save.id = id;
            save.count = count;
            this.heropiecesaves.Add(save);
            if (NeedSaveLocal("HeroPiece"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "INSERT INTO HeroPiece(ID,Count)VALUES(?,?)");
                query.Bind(save.id);
                query.Bind(save.count);
                query.Step();
                query.Release();
                db.Close();
            }
            return save;
        }
        else
        {
            for (int i = 0; i < this.heropiecesaves.Count; i++)
            {
                if (this.heropiecesaves[i].id == id)
                {
                    this.heropiecesaves[i].count = this.heropiecesaves[i].count + count;
                    if (NeedSaveLocal("HeroPiece"))
                    {
                        db.Open(saveData);
                        SQLiteQuery query = new SQLiteQuery(db, "UPDATE HeroPiece Set Count=(?) WHERE ID=" + id);
                        query.Bind(this.heropiecesaves[i].count);
                        query.Step();
                        query.Release();
                        db.Close();
                    }
                    return this.heropiecesaves[i];
                }
            }
        }
        return null;
    }

    public int HeroPieceCompose(int id)
    {
        int result = 0;
        // A hero at 5 stars composes nothing.
        if (GetHeroSave(id) != null && GetHeroSave(id).star == 5)
        {
            return result;
        }
        HeroPieceSave save = GetHeroPieceSave(id);
        if (save != null)
        {
            HeroInfo info = save.GetInfo();
            // The cost depends on the quality and the current stars, using 0 stars for an unowned
            // hero.
            int needcount = GameManager.localdata.GetComposeAllCount(info.quality, 0);
            if (GameManager.savedata.GetHeroSave(info.id) != null)
            {
                needcount = GameManager.localdata.GetComposeAllCount(info.quality, GameManager.savedata.GetHeroSave(info.id).star);
            }
            // Every full set is used at once: with a cost of 10 and 25 pieces, 2 are composed and
            // 5 pieces remain. GetHeroByID then adds the hero or raises its stars by that number.
            // Returns the number composed.
            if (save.count >= needcount)
            {
                result = save.count / needcount;
                save.count = save.count - (result * needcount);
                if (NeedSaveLocal("HeroPiece"))
                {
                    db.Open(saveData);
                    SQLiteQuery query = new SQLiteQuery(db, "UPDATE HeroPiece Set Count=(?) WHERE ID=" + save.id);
                    query.Bind(save.count);
                    query.Step();
                    query.Release();
                    db.Close();
                }
                GetHeroByID(save.id, result);
            }
        }
        if (result > 0)
        {
            Debug.Log("合成碎片 id:" + id + " count:" + result);
        }
        return result;
    }

    public HeroPieceSave GetHeroPieceSave(int id)
    {
        for (int i = 0; i < this.heropiecesaves.Count; i++)
        {
            if (this.heropiecesaves[i].id == id)
            {
                return this.heropiecesaves[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 包里是否有箱子
    /// </summary>
    /// <returns><c>true</c>, if chest was hased, <c>false</c> otherwise.</returns>
    public bool hasChest()
    {
        // True when any chest has a positive count.
        for (int i = 0; i < this.chestsaves.Count; i++)
        {
            if (this.chestsaves[i].count > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 获得宝箱
    /// </summary>
    /// <returns>The chest by identifier.</returns>
    public ChestSave GetChestSave(int id)
    {
        // Linear search by chest id.
        for (int i = 0; i < this.chestsaves.Count; i++)
        {
            if (this.chestsaves[i].id == id)
            {
                return this.chestsaves[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 获得所有宝箱
    /// </summary>
    public void GetAllChest()
    {
        // Adds one of every configured chest.
        for (int i = 0; i < GameManager.localdata.chests.Count; i++)
        {
            AddChestById(GameManager.localdata.chests[i].id, 1);
        }
    }
    /// <summary>
    /// 添加宝箱
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="count">Count.</param>
    public ChestSave AddChestById(int id, int count = 1)
    {
        // Upsert: a new chest id gets a record holding count, and an existing one adds count to
        // its total.
        if (GetChestSave(id) == null)
        {
            ChestSave hs = new ChestSave();
            hs.id = id;
            hs.count = count;
            this.chestsaves.Add(hs);
            if (NeedSaveLocal("Chest"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "INSERT INTO Chest(ID,Count)VALUES(?,?)");
                query.Bind(hs.id);
                query.Bind(hs.count);
                query.Step();
                query.Release();
                db.Close();
            }
            return hs;
        }
        else
        {
            for (int i = 0; i < this.chestsaves.Count; i++)
            {
                if (this.chestsaves[i].id == id)
                {
                    this.chestsaves[i].count = this.chestsaves[i].count + count;
                    if (NeedSaveLocal("Chest"))
                    {
                        db.Open(saveData);
                        SQLiteQuery query = new SQLiteQuery(db, "UPDATE Chest Set Count=(?) WHERE ID=" + id);
                        query.Bind(this.chestsaves[i].count);
                        query.Step();
                        query.Release();
                        db.Close();
                    }
                    return this.chestsaves[i];
                }
            }
        }

        return null;
    }
    /// <summary>
    /// 使用箱子
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="count">Count.</param>
    public bool UseChest(int id, int count = 1)
    {
        // Subtracts count from an existing chest and returns true. The count is not checked, so it
        // goes below 0 if the caller asks for more than there is. Returns false when the chest is
        // unknown.
        if (GetChestSave(id) != null)
        {
            for (int i = 0; i < this.chestsaves.Count; i++)
            {
                if (this.chestsaves[i].id == id)
                {
                    this.chestsaves[i].count = this.chestsaves[i].count - count;
                    if (NeedSaveLocal("Chest"))
                    {
                        db.Open(saveData);
                        SQLiteQuery query = new SQLiteQuery(db, "UPDATE Chest Set Count=(?) WHERE ID=" + id);
                        query.Bind(this.chestsaves[i].count);
                        query.Step();
                        query.Release();
                        db.Close();
                    }
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// 获得所有装备
    /// </summary>
    public void GetAllEquip()
    {
        // Adds one of every configured piece of equipment.
        for (int i = 0; i < GameManager.localdata.equiplist.Count; i++)
        {
            AddEquipById(GameManager.localdata.equiplist[i].id, 1);
        }
    }

    /// <summary>
    /// 装备等级提升
    /// </summary>
    /// <returns>The equip housing level by identifier.</returns>
    /// <param name="id">Identifier.</param>
    public int AddEquipLvById(int id)
    {
        // Raises the level by one and returns the new level, or -1 when the equipment is not
        // owned.
        for (int i = 0; i < this.equiplist.Count; i++)
        {
            if (this.equiplist[i].id == id)
            {
                this.equiplist[i].lv++;

                if (NeedSaveLocal("Equip"))
                {
                    db.Open(saveData);
                    SQLiteQuery query = new SQLiteQuery(db, "UPDATE Equip Set Lv=(?) WHERE ID=" + id);
                    query.Bind(this.equiplist[i].lv);
                    query.Step();
                    query.Release();
                    db.Close();
                }
                return this.equiplist[i].lv;
            }
        }
        Debug.Log("已有装备列表里没有找到id为" + id + "的装备。");
        return -1;
    }
    /// <summary>
    /// 获得装备，如果存在该装备转化为碎片
    /// </summary>
    /// <returns><c>true</c> if equip to piece was added, <c>false</c> otherwise.</returns>
    /// <param name="id">Identifier.</param>
    public Reward AddEquipToPieceById(int id)
    {
        // New equipment is added. For owned equipment, pieces worth a full compose at 0 stars are
        // added instead. A one-item equipment Reward is returned either way.
        EquipSave recall = GetEquipSave(id);
        if (recall == null)
        {
            AddEquipById(id, 1);
        }
        else
        {
            AddEquipPiece(id, GameManager.localdata.GetComposeAllCount(recall.GetInfo().quality, 0));
        }
        return new Reward(RewardType.Equip, id, 1);
    }
    /// <summary>
    /// 新增装备。调用的地方：获得奖励时（背包满尝试添加并不会添加成功），百战成功
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void AddEquipById(int id, int count = 1)
    {
        // The flag is true when no save exists for the id. New equipment starts at level 1 with
        // count stars and refreshes the hero red point.
        bool hasequip = GetEquipSave(id) == null;
        if (hasequip)
        {
            EquipSave hs = new EquipSave();
            hs.id = id;
            hs.lv = 1;
            hs.star = count;
            this.equiplist.Add(hs);
            if (NeedSaveLocal("Equip"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "INSERT INTO Equip(ID,Lv,Star)VALUES(?,?,?)");
                query.Bind(hs.id);
                query.Bind(hs.lv);
                query.Bind(hs.star);
                query.Step();
                query.Release();
                db.Close();
            }
            MainMenu.GetInstance().RefreshHeroRedPoint();
        }
        else
        {
            // An owned item below 5 stars gains count stars, with no cap here. An item already at
            // 5 stars is left unchanged.
            for (int i = 0; i < this.equiplist.Count; i++)
            {
                if (this.equiplist[i].id == id && this.equiplist[i].star < 5)
                {
                    this.equiplist[i].star += count;
                    if (NeedSaveLocal("Equip"))
                    {
                        db.Open(saveData);
                        SQLiteQuery query = new SQLiteQuery(db, "UPDATE Equip Set Star=(?) WHERE ID=" + id);
                        query.Bind(this.equiplist[i].star);
                        query.Step();
                        query.Release();
                        db.Close();
                    }
                    return;
                }
            }
        }
    }


    /// <summary>
    /// True only when every configured item of the quality is owned at 5 stars or more. Also true
    /// when config has no item of that quality.
    /// </summary>
    public bool HasAllEquipByQuality(Quality quality)
    {
        for (int i = 0; i < GameManager.localdata.equiplist.Count; i++)
        {
            if (GameManager.localdata.equiplist[i].quality == quality)
            {
                EquipSave save = GetEquipSave(GameManager.localdata.equiplist[i].id);
                if (save == null)
                {
                    return false;
                }
                else
                {
                    if (save.star < 5)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// 获得装备Save
    /// </summary>
    /// <returns>The equip save.</returns>
    /// <param name="id">Identifier.</param>
    public EquipSave GetEquipSave(int id)
    {
        for (int i = 0; i < this.equiplist.Count; i++)
        {
            if (id == this.equiplist[i].id)
            {
                return this.equiplist[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 获取已拥有装备列表
    /// </summary>
    /// <returns>已拥有装备列表</returns>
    public List<EquipSave> GetEquipSaveList()
    {
        // Returns the live list, so changes the caller makes to it change this save.
        return equiplist;
    }
    /// <summary>
    /// 根据武将ID获取所佩戴的装备
    /// </summary>
    /// <returns>装备</returns>
    /// <param name="heroid">Heroid.</param>
    public EquipSave GetEquipSaveByHero(int heroid)
    {
        // host holds the wearing hero's id, or 0 when the item is not worn. The first match in
        // list order is returned, so a heroid of 0 returns the first unworn item.
        for (int i = 0; i < this.equiplist.Count; i++)
        {
            if (heroid == this.equiplist[i].host)
            {
                return this.equiplist[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 从武将身上卸下装备
    /// </summary>
    /// <param name="heroid">武将ID</param>
    public void UnWearEquipHeroPos(int heroid)
    {
        // Clears host on the hero's item and stores the change. A hero without an item means
        // nothing changes.
        EquipSave equip = GetEquipSaveByHero(heroid);
        if (equip != null)
        {
            equip.host = 0;
            if (NeedSaveLocal("Equip"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "UPDATE Equip Set Host=(?) WHERE ID=" + equip.id);
                query.Bind(equip.host);
                query.Step();
                query.Release();
                db.Close();
            }
            MainMenu.GetInstance().RefreshHeroRedPoint();
        }
    }
    /// <summary>
    /// 将装备穿戴到某个武将上
    /// </summary>
    /// <param name="heroid">武将ID</param>
    /// <param name="equipid">装备Id</param>
    public void WearEquipToHeroPos(int heroid, int equipid)
    {
        // Both the hero and the equipment must exist. The hero's current item, if any, is taken
        // off first, so a hero wears at most one item. The chosen item then gets this hero as
        // host, which also leaves its previous wearer without it.
        UnityEngine.Debug.Log(" 穿戴装备:" + heroid + " " + equipid);
        HeroSave hero = GetHeroSave(heroid);
        EquipSave equip = GetEquipSave(equipid);
        if (hero != null && equip != null)
        {
            EquipSave equip2 = GetEquipSaveByHero(heroid);
            if (equip2 != null)//如果已有装备，先卸掉装备
            {
                UnityEngine.Debug.Log("先卸掉装备");
                equip2.host = 0;
                if (NeedSaveLocal("Equip"))
                {
                    db.Open(saveData);
                    SQLiteQuery query = new SQLiteQuery(db, "UPDATE Equip Set Host=(?) WHERE ID=" + equip2.id);
                    query.Bind(equip2.host);
                    query.Step();
                    query.Release();
                    db.Close();
                }
            }
            equip.host = hero.id;
            if (NeedSaveLocal("Equip"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "UPDATE Equip Set Host=(?) WHERE ID=" + equip.id);
                query.Bind(equip.host);
                query.Step();
                query.Release();
                db.Close();
            }
            MainMenu.GetInstance().RefreshHeroRedPoint();
        }


    }

    /// <summary>
    /// 按装备品质抽取装备
    /// </summary>
    /// <param name="qua">Qua.</param>
    public Reward PubEquipByQuality(Quality qua)
    {
        // Picks a random item of the quality among those not at 5 stars and returns a Reward;
        // nothing is granted. Returns null when no item qualifies.
        List<EquipInfo> equipinfolist = GameManager.localdata.GetEquipInfoListByQuality(qua);
        if (equipinfolist.Count == 0)
        {
            return null;
        }
        for (int i = (equipinfolist.Count - 1); i >= 0; i--)
        {
            EquipSave hsave = GetEquipSave(equipinfolist[i].id);
            if (hsave != null && hsave.star >= 5)
            {
                equipinfolist.RemoveAt(i);
            }
        }
        if (equipinfolist.Count == 0)
        {
            Debug.Log("PubEquipByQuality null qua:" + qua);
            return null;
        }
        // Range(1, Count + 1) yields 1 to Count, which index - 1 shifts back to 0 to Count - 1, so
        // every entry is equally likely.
        int index = UnityEngine.Random.Range(1, equipinfolist.Count + 1);
        int equipId = equipinfolist[index - 1].id;
        Reward re = new Reward(RewardType.Equip, equipId, 1);
        UnityEngine.Debug.Log("抽到装备：" + equipId + " " + equipinfolist[index - 1].name + " " + equipinfolist[index - 1].quality);
        return re;
    }

    /// <summary>
    /// 获得所有装备碎片
    /// </summary>
    public void GetAllEquipPiece()
    {
        // Gives 39 pieces of every configured item and composes each one at once.
        for (int i = 0; i < GameManager.localdata.equiplist.Count; i++)
        {
            AddEquipPiece(GameManager.localdata.equiplist[i].id, 39);
            EquipPieceCompose(GameManager.localdata.equiplist[i].id);
        }
    }
    /// <summary>
    /// 美人装备碎片转换
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void ClearEquipPiece(int id)
    {
        // Sets the pieces to 0, and logs an error when no pieces record exists.
        if (GetEquipPieceSave(id) == null)
        {
            UnityEngine.Debug.LogError("没有装备碎片怎么调用了转化碎片？");
            return;
        }
        else
        {
            for (int i = 0; i < this.equippiecesaves.Count; i++)
            {
                if (this.equippiecesaves[i].id == id)
                {
                    this.equippiecesaves[i].count = 0;
                    if (NeedSaveLocal("EquipPiece"))
                    {
                        db.Open(saveData);
                        SQLiteQuery query = new SQLiteQuery(db, "UPDATE EquipPiece Set Count=0 WHERE ID=" + id);
                        query.Step();
                        query.Release();
                        db.Close();
                    }
                    break;
                }
            }
        }
    }


    /// <summary>
    /// 添加装备碎片
    /// </summary>
    /// <returns>The equip piece.</returns>
    /// <param name="id">Identifier.</param>
    /// <param name="count">Count.</param>
    public EquipPieceSave AddEquipPiece(int id, int count)
    {
        // Follows the same rules as AddHeroPiece: the first record may be marked new while the
        // player has at most 4 heroes and the amount differs from the full compose cost.
        if (GetEquipPieceSave(id) == null)
        {
            EquipPieceSave save = new EquipPieceSave();
            if (this.herolist.Count <= 4)//前4个武将
            {
                EquipInfo equipInfo = GameManager.localdata.GetEquipInfo(id);
                EquipSave equipSave = GetEquipSave(id);
                if ((equipSave == null && count != GameManager.localdata.GetComposeAllCount(equipInfo.quality, 0)) ||
                    (equipSave != null && count != GameManager.localdata.GetComposeAllCount(equipInfo.quality, equipSave.star)))
                {
                    save.isNew = true;
                    BagPanel.GetInstance().equipPieceRedPoint = true;
                }
            }
            save.id = id;
            save.count = count;
            this.equippiecesaves.Add(save);
            if (NeedSaveLocal("EquipPiece"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "INSERT INTO EquipPiece(ID,Count)VALUES(?,?)");
                query.Bind(save.id);
                query.Bind(save.count);
                query.Step();
                query.Release();
                db.Close();
            }
            return save;
        }
        else
        {
            for (int i = 0; i < this.equippiecesaves.Count; i++)
            {
                if (this.equippiecesaves[i].id == id)
                {
                    this.equippiecesaves[i].count = this.equippiecesaves[i].count + count;
                    if (NeedSaveLocal("EquipPiece"))
                    {
                        db.Open(saveData);
                        SQLiteQuery query = new SQLiteQuery(db, "UPDATE EquipPiece Set Count=(?) WHERE ID=" + id);
                        query.Bind(this.equippiecesaves[i].count);
                        query.Step();
                        query.Release();
                        db.Close();
                    }
                    return this.equippiecesaves[i];
                }
            }
        }
        return null;
    }
    /// <summary>
    /// 合成装备碎片，并返回合成Equip的数量
    /// </summary>
    /// <returns>The piece compose.</returns>
    /// <param name="id">Identifier.</param>
    public int EquipPieceCompose(int id)
    {
        int result = 0;
        EquipPieceSave save = GetEquipPieceSave(id);

        // Equipment at 5 stars composes nothing.
        if (GetEquipSave(id) != null && GetEquipSave(id).star == 5)
        {
            return 0;
        }
        if (save != null)
        {
            EquipInfo info = save.GetInfo();
            int needcount = GameManager.localdata.GetComposeAllCount(info.quality, 0);
            if (GameManager.savedata.GetEquipSave(info.id) != null)
            {
                needcount = GameManager.localdata.GetComposeAllCount(info.quality, GameManager.savedata.GetEquipSave(info.id).star);
            }
            // Only full sets are composed: with a cost of 10 and 25 pieces, 2 items are composed
            // and 5 pieces kept. AddEquipById then adds the item or raises its stars.
            if (save.count >= needcount)
            {
                result = save.count / needcount;
                save.count = save.count - (result * needcount);
                if (NeedSaveLocal("EquipPiece"))
                {
                    db.Open(saveData);
                    SQLiteQuery query = new SQLiteQuery(db, "UPDATE EquipPiece Set Count=(?) WHERE ID=" + save.id);
                    query.Bind(save.count);
                    query.Step();
                    query.Release();
                    db.Close();
                }
                AddEquipById(save.id, result);
            }
        }
        if (result > 0)
        {
            Debug.Log("合成碎片 id:" + id + " count:" + result);
        }
        return result;
    }
    /// <summary>
    /// 获得装备碎片Save
    /// </summary>
    /// <returns>The equip piece save.</returns>
    /// <param name="id">Identifier.</param>
    public EquipPieceSave GetEquipPieceSave(int id)
    {
        for (int i = 0; i < this.equippiecesaves.Count; i++)
        {
            if (this.equippiecesaves[i].id == id)
            {
                return this.equippiecesaves[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Linear search by material id.
    /// </summary>
    public MaterialSave GetMaterialSave(int id)
    {
        for (int i = 0; i < this.materialsaves.Count; i++)
        {
            if (id == this.materialsaves[i].id)
            {
                return this.materialsaves[i];
            }
        }
        return null;
    }

    /// <summary>
    /// True only when the material exists with at least count units.
    /// </summary>
    public bool isMaterialEnough(int id, int count)
    {
        for (int i = 0; i < this.materialsaves.Count; i++)
        {
            if (id == this.materialsaves[i].id)
            {
                if (this.materialsaves[i].count >= count)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Removes count units when there are enough, or every unit when isAll is true, and returns
    /// true. Returns false when the material is missing or short.
    /// </summary>
    public bool UseMaterial(int id, int count, bool isAll = false)
    {
        for (int i = 0; i < this.materialsaves.Count; i++)
        {
            if (id == this.materialsaves[i].id)
            {
                if (this.materialsaves[i].count >= count || isAll)
                {
                    if (isAll)
                    {
                        this.materialsaves[i].count = 0;
                    }
                    else
                    {
                        this.materialsaves[i].count -= count;
                    }
                    if (NeedSaveLocal("Metiarial"))
                    {
                        db.Open(saveData);
                        SQLiteQuery query = new SQLiteQuery(db, "UPDATE Metiarial Set Count=(?) WHERE ID=" + id);
                        query.Bind(this.materialsaves[i].count);
                        query.Step();
                        query.Release();
                        db.Close();
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 获得所有材料
    /// </summary>
    public void GetAllMetiarial()
    {
        // Adds 100 of every configured material.
        for (int i = 0; i < GameManager.localdata.materials.Count; i++)
        {
            AddMaterialById(GameManager.localdata.materials[i].id, 100);
        }
    }
    /// <summary>
    /// 添加用到的材料
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="count">Count.</param>
    public MaterialSave AddMaterialById(int id, int count = 1)
    {
        // The flag is true when no save exists. A new material gets a record holding count, and an
        // existing one adds count.
        bool hasequip = GetMaterialSave(id) == null;
        if (hasequip)
        {
            MaterialSave hs = new MaterialSave();
            hs.id = id;
            hs.count = count;
            this.materialsaves.Add(hs);
            if (NeedSaveLocal("Metiarial"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "INSERT INTO Metiarial(ID,Count)VALUES(?,?)");
                query.Bind(hs.id);
                query.Bind(hs.count);
                query.Step();
                query.Release();
                db.Close();
            }
            return hs;
        }
        else
        {
            for (int i = 0; i < this.materialsaves.Count; i++)
            {
                if (this.materialsaves[i].id == id)
                {
                    this.materialsaves[i].count = this.materialsaves[i].count + count;
                    if (NeedSaveLocal("Metiarial"))
                    {
                        db.Open(saveData);
                        SQLiteQuery query = new SQLiteQuery(db, "UPDATE Metiarial Set Count=(?) WHERE ID=" + id);
                        query.Bind(this.materialsaves[i].count);
                        query.Step();
                        query.Release();
                        db.Close();
                    }
                    return this.materialsaves[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 购买过以后将其设置为不可购买
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void SetRankItemBuy(int id)
    {
        // The daily rank-shop purchase counter goes up before the slot is searched for, even when
        // no slot matches.
        GameManager.savedata.dailytaskprogress.rankshopbuytimes++;
        GameManager.savedata.SaveDailyTaskProgress();
        // The loop length comes from the panel's shopItemNum, so rankshopsaves needs at least that
        // many entries.
        for (int i = 0; i < RankShopPanel.GetInstance().shopItemNum; i++)
        {
            if (id == this.rankshopsaves[i].id)
            {
                this.rankshopsaves[i].canbuy = false;
                if (NeedSaveLocal("RankShop"))
                {
                    db.Open(saveData);
                    SQLiteQuery query = new SQLiteQuery(db, "UPDATE RankShop Set Buy=1 WHERE ID=" + id);
                    query.Step();
                    query.Release();
                    db.Close();
                }
                return;
            }
        }
    }

    public List<ShopSave> UpdateRankShop(bool first, bool onlydb)
    {
        // Rolls a new rank shop with one slot per chest from GetRankShopList, ids numbered from 1
        // by position. Amounts are random from count[0] to count[1] inclusive, because the int
        // Range excludes its upper bound. A missing config entry falls back to fixed ids and a
        // count of 1.
        List<ShopSave> list = new List<ShopSave>();
        List<ChestInfo> infol = GameManager.GetInstance().GetRankShopList();
        for (int i = 0; i < infol.Count; i++)
        {
            ShopSave ssave = new ShopSave();
            ssave.canbuy = true;
            ShopItemInfo info = GameManager.localdata.GetRankShopItemInfo(RewardType.Chest, infol[i].id);
            if (info != null)
            {
                ssave.id = i + 1;
                ssave.infoID = info.id;
                ssave.itemID = infol[i].id;
                ssave.count = UnityEngine.Random.Range(info.count[0], info.count[1] + 1);
            }
            else
            {
                UnityEngine.Debug.LogError("段位商店缺少ID为" + infol[i].id + "的宝箱！");
                ssave.id = i + 1;
                ssave.infoID = 8;
                ssave.itemID = 4;
                ssave.count = 1;
            }
            list.Add(ssave);
        }
        // With first true rows are inserted, as for a new save; otherwise rows are updated by slot
        // id. The number of rows written comes from the panel's shopItemNum, so the new list needs
        // at least that many slots.
        if (first || NeedSaveLocal("RankShop"))
        {
            SQLiteQuery query = null;
            db.Open(saveData);
            for (int i = 0; i < RankShopPanel.GetInstance().shopItemNum; i++)
            {
                if (first)
                {
                    query = new SQLiteQuery(db, "INSERT INTO RankShop (ID,InfoID,ItemID,Count,Buy)VALUES(?,?,?,?,0) ");
                    query.Bind(list[i].id);
                    query.Bind(list[i].infoID);
                    query.Bind(list[i].itemID);
                    query.Bind(list[i].count);
                }
                else
                {
                    query = new SQLiteQuery(db, "UPDATE RankShop Set infoID=(?),ItemID=(?),Count=(?),Buy=0 WHERE ID=" + list[i].id);
                    query.Bind(list[i].infoID);
                    query.Bind(list[i].itemID);
                    query.Bind(list[i].count);
                }
                query.Step();
                query.Release();
            }
            db.Close();
        }
        // With onlydb true only the table is written and the current in-memory list is kept, and
        // that list is what gets returned.
        if (!onlydb)
        {
            this.rankshopsaves = list;
        }
        return this.rankshopsaves;
    }
    /// <summary>
    /// 购买过以后将其设置为不可购买
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void SetMysteryItemBuy(int id)
    {
        // Marks the mystery slot as bought in memory and stores Buy=1. The loop length comes from
        // the panel's mysteryItemNum.
        for (int i = 0; i < MysteryPanel.GetInstance().mysteryItemNum; i++)
        {
            if (id == this.mysterysaves[i].id)
            {
                this.mysterysaves[i].canbuy = false;
                if (NeedSaveLocal("Mystery"))
                {
                    db.Open(saveData);
                    SQLiteQuery query = new SQLiteQuery(db, "UPDATE Mystery Set Buy=1 WHERE ID=" + id);
                    query.Step();
                    query.Release();
                    db.Close();
                }
                return;
            }
        }
    }
    /// <summary>
    /// 更新某件物品
    /// </summary>
    /// <returns>The mystery shop by identifier.</returns>
    /// <param name="id">Identifier.</param>
    /// <param name="info">Info.</param>
    public ShopSave UpdateMysteryShopByID(int id, ShopItemInfo info)
    {
        // Rerolls one mystery slot. It asks for a hero or equipment id of the info's reward type
        // and quality, finds that item's shop entry and rolls a random amount; a missing entry
        // falls back to fixed ids and a count of 1. The slot with the same id is replaced and its
        // row updated.
        ShopSave save = new ShopSave();
        Reward re = GameManager.GetInstance().GetMysteryHeroOrEquipID(info.rewardType, info.quality);
        ShopItemInfo iinfo = null;
        iinfo = GameManager.localdata.GetMysteryItemInfo(re.type, re.GetQuality(), re.id);
        if (iinfo != null)
        {
            save.id = id;
            save.infoID = iinfo.id;
            save.itemID = re.id;
            save.canbuy = true;
            save.count = UnityEngine.Random.Range(iinfo.count[0], iinfo.count[1] + 1);
        }
        else
        {
            UnityEngine.Debug.LogError("神秘商店少填了商品，被替换成了ID为1的材料");
            save.id = id;
            save.infoID = 5;
            save.itemID = 1;
            save.canbuy = true;
            save.count = 1;
        }
        for (int i = 0; i < this.mysterysaves.Count; i++)
        {
            if (this.mysterysaves[i].id == id)
            {
                // The new object replaces the slot's entry, so references to the old ShopSave no
                // longer follow the slot.
                this.mysterysaves[i] = save;
                break;
            }
        }
        if (NeedSaveLocal("Mystery"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Mystery Set infoID=(?),ItemID=(?),Count=(?),Buy=0 WHERE ID=" + save.id);
            query.Bind(save.infoID);
            query.Bind(save.itemID);
            query.Bind(save.count);
            query.Step();
            query.Release();
            db.Close();
        }
        return save;
    }
    /// <summary>
    /// 更新神秘商店
    /// </summary>
    /// <returns>The mystery shop.</returns>
    public List<ShopSave> UpdateMysteryShop(bool first, bool onlydb)
    {
        // Rolls the mystery shop the same way UpdateRankShop rolls the rank shop, with the same
        // first and onlydb rules.
        List<ShopSave> list = new List<ShopSave>();
        List<Reward> reward = GameManager.GetInstance().GetMysteryList();
        for (int i = 0; i < reward.Count; i++)
        {
            ShopSave save = new ShopSave();
            save.canbuy = true;
            ShopItemInfo info = GameManager.localdata.GetMysteryItemInfo(reward[i].type, reward[i].GetQuality(), reward[i].id);
            if (info != null)
            {
                save.id = i + 1;
                save.infoID = info.id;
                save.itemID = reward[i].id;
                // Amounts with a range come in steps of 10: count [50,120] draws 5 to 12 and
                // multiplies by 10, giving 50 to 120. Equal bounds give exactly that amount.
                if (info.count[0] != info.count[1])
                {
                    save.count = UnityEngine.Random.Range(info.count[0] / 10, info.count[1] / 10 + 1) * 10;
                }
                else
                {
                    save.count = info.count[0];
                }
            }
            else
            {
                UnityEngine.Debug.LogError("神秘商店少填了商品，被替换成了ID为1的材料");
                save.id = i + 1;
                save.infoID = 5;
                save.itemID = 1;
                save.count = 1;
            }
            list.Add(save);
        }
        if (first || NeedSaveLocal("Mystery"))
        {
            SQLiteQuery query = null;
            db.Open(saveData);
            for (int i = 0; i < MysteryPanel.GetInstance().mysteryItemNum; i++)
            {
                if (first)
                {
                    query = new SQLiteQuery(db, "INSERT INTO Mystery (ID,InfoID,ItemID,Count,Buy)VALUES(?,?,?,?,0) ");
                    query.Bind(list[i].id);
                    query.Bind(list[i].infoID);
                    query.Bind(list[i].itemID);
                    query.Bind(list[i].count);
                }
                else
                {
                    query = new SQLiteQuery(db, "UPDATE Mystery Set infoID=(?),ItemID=(?),Count=(?),Buy=0 WHERE ID=" + list[i].id);
                    query.Bind(list[i].infoID);
                    query.Bind(list[i].itemID);
                    query.Bind(list[i].count);
                }
                query.Step();
                query.Release();
            }
            db.Close();
        }
        if (!onlydb)
        {
            this.mysterysaves = list;
        }
        return this.mysterysaves;
    }
    //---------------------------
    /// <summary>
    /// 执行登陆相关后，返回是否增加天数
    /// </summary>
    /// <returns><c>true</c>, if in was logined, <c>false</c> otherwise.</returns>
    public bool Login()
    {
        // A new day is detected when the stored login date's day of year differs from today's, or
        // when the date cannot be parsed. Then the date is updated and RefreshDay runs. Returns
        // whether that happened.
        bool re = false;
        DateTime time;
        if (DateTime.TryParse(GameManager.savedata.account.logindate, out time))
        {
            if (time.DayOfYear != TimeUtil.GetNowTime().DayOfYear)
            {
                re = true;
            }
        }
        else
        {
            re = true;
        }
        if (re)
        {
            UnityEngine.Debug.Log("每日刷新~~~~~~~~~~");
            UpdateLoginDate();
            RefreshDay();
        }
        return re;
    }
    /// <summary>
    /// 跨天执行
    /// </summary>
    public void GoNextDay()
    {
        // Acts out the passing of a day by moving stored times one day back. This covers the
        // send-hero date, training starts and, with a country record, the city refresh, attack,
        // mission, mine and report times. Power is topped up, and RefreshDay runs in between.
        GoNextSendHero();
        SetNextDaypower();
        SQLiteQuery query = null;
        for (int i = 0; i < this.trainsaves.Count; i++)
        {
            // Only occupied slots are shifted, because idle slots hold "0" as their time.
            if (this.trainsaves[i].heroid != 0)
            {
                // The stored start text is parsed, moved back one day and written back as text.
                this.trainsaves[i].traintime = DateTime.Parse(this.trainsaves[i].traintime).AddDays(-1).ToString();
                if (NeedSaveLocal("Train"))
                {
                    db.Open(saveData);
                    query = new SQLiteQuery(db, "UPDATE Train SET TrainTime=(?) WHERE ID=" + this.trainsaves[i].id);
                    query.Bind(this.trainsaves[i].traintime);
                    query.Step();
                    query.Release();
                    db.Close();
                }
            }
        }
        RefreshDay();
        if (this.countrysave != null)
        {
            if (this.countrysave.cityRefreshTime != DateTime.MinValue)
            {
                if (NeedSaveLocal("Country"))
                {
                    db.Open(saveData);
                    query = new SQLiteQuery(db, "UPDATE Country Set CityRefreshTime=(?)");
                    // Only a refresh time that is set gets shifted back a day.
                    this.countrysave.cityRefreshTime = this.countrysave.cityRefreshTime.AddDays(-1);
                    query.Bind(this.countrysave.cityRefreshTime.ToString());
                    query.Step();
                    query.Release();
                    db.Close();
                }
            }
            BeAttackNextDay();
            GoNextCountryMission();
            GoNextDayMine();
            GoNextDayFightRecord();
        }
    }
    /// <summary>
    /// 刷新某一天
    /// </summary>
    public void RefreshDay()
    {
        // Daily reset. With a country record, special fights are cleared, the box is reset and the
        // country panels are refreshed. Then the send-hero id is cleared, both shops are rerolled
        // with their refresh counters zeroed, challenge counts are reset, the no-pay and play-day
        // counters go up, and the daily task and luck draw panels are told a new day began.
        if (this.countrysave != null)
        {
            ClearCountrySpecialFightSave();
            UpdateCountryBox(0);
            CountryFightPanel.GetInstance().RefreshCity();
            MissionPanel.GetInstance().onNextDay();
        }
        ClearSendHeroID();
        UpdateRankShop(false, false);
        UpdateMysteryShop(false, false);
        SetUpdateRankShop(false);
        SetUpdateMysteryShop(false);
        ResetAllLevelChallengeTimes();
        AddNoPayDay();
        AddPlayDay();
        DailyTaskPanel.GetInstance().onNextDay();
        LuckDrawPanel.GetInstance().onNextDay();
    }

    /// <summary>
    /// 更新解锁状态及按钮
    /// </summary>
    /// <param name="num"></param>
    public void UpdateSaveUnlock(int num)
    {
        // Stores the unlock state; a value of 1 also unlocks the save button on the main menu.
        account.saveUnlock = num;
        if (num == 1)
            MainMenu.GetInstance().UnlockSaveBtn();
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET SaveUnlock=" + num);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    /// <summary>
    /// 添加竞技场最历史高战斗力
    /// </summary>
    /// <param name="power">Power.</param>
    public void UpdateMaxHistoryFightPower(int power)
    {
        // Only a value at least as high as the stored one is kept; a lower value returns.
        if (power < account.MaxHistoryFightPower)
        {
            return;
        }
        account.MaxHistoryFightPower = power;
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET MaxHistoryFightPower=" + account.MaxHistoryFightPower);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    /// <summary>
    /// 更新登陆日
    /// </summary>
    public void UpdateLoginDate()
    {
        // Stores the current time as text; Login parses it back.
        account.logindate = TimeUtil.GetNowTime().ToString();
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET LoginDate=(?)");
            query.Bind(account.logindate);
            query.Step();
            query.Release();
            db.Close();
        }
    }

    /// <summary>
    /// 设置昵称
    /// </summary>
    /// <param name="s">S.</param>
    public void SetNickName(string s)
    {
        // Always written locally, whatever the network mode. The account display is refreshed when
        // a UIManager exists.
        account.nickname = s;
        db.Open(saveData);
        SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET NickName=(?)");
        query.Bind(s);
        query.Step();
        query.Release();
        db.Close();
        if (UIManager.GetInstance() != null)
        {
            UIManager.GetInstance().RefreshAccount();
        }
    }
    /// <summary>
    /// 增加钱
    /// </summary>
    /// <param name="count">Count.</param>
    public void AddCoin(int count)
    {
        // Adds count, which may be negative to spend coins; no bounds are checked.
        account.coin = account.coin + count;
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET Coin=" + account.coin);
            query.Step();
            query.Release();
            db.Close();
        }
        if (UIManager.GetInstance() != null)
        {
            UIManager.GetInstance().RefreshAccount();
        }
    }
    /// <summary>
    /// 增加钻石
    /// </summary>
    /// <param name="count">Count.</param>
    public void AddDiamond(int count)
    {
        // Adds diamonds the same way AddCoin adds coins.
        account.diamond = account.diamond + count;
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET Diamond=" + account.diamond);
            query.Step();
            query.Release();
            db.Close();
        }
        if (UIManager.GetInstance() != null)
        {
            UIManager.GetInstance().RefreshAccount();
        }
    }

    /// <summary>
    /// 添加段位
    /// </summary>
    public void AddRank()
    {
        // Moves up one rank with 0 stars, unless the player is already at the last configured
        // rank. The rank is stored as "rank,star".
        if (account.rank < GameManager.localdata.ranks.Count)
        {
            account.rankstar = 0;
            account.rank++;
        }
        string s1 = account.rank + "," + account.rankstar;
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE ACCOUNT SET RANK=(?)");
            query.Bind(account.rank + "," + account.rankstar);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    /// <summary>
    /// 减少段位
    /// </summary>
    public void MinusRank()
    {
        // Moves down one rank with 0 stars; at rank 1 only the stars are cleared.
        if (account.rank > 1)
        {
            account.rankstar = 0;
            account.rank--;
        }
        else
        {
            account.rankstar = 0;
        }
        if (NeedSaveLocal("Account"))
        {
            string s = account.rank + "," + account.rankstar;
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE ACCOUNT SET RANK=(?)");
            query.Bind(account.rank + "," + account.rankstar);
            query.Step();
            query.Release();
            db.Close();
        }
    }

    /// <summary>
    /// 添加星星
    /// </summary>
    public void AddRankStar()
    {
        // The third star promotes: rank 2 with 2 stars becomes rank 3 with 0, unless rank 2 is the
        // last rank. At the last rank the stars stay at 3.
        account.rankstar++;
        if (account.rankstar >= 3)
        {
            if (account.rank < GameManager.localdata.ranks.Count)
            {
                account.rankstar = 0;
                account.rank++;
            }
            else
            {
                account.rankstar = 3;
            }
        }
        string s1 = account.rank + "," + account.rankstar;
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE ACCOUNT SET RANK=(?)");
            query.Bind(account.rank + "," + account.rankstar);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    /// <summary>
    /// 减少星星
    /// </summary>
    public void MinusRankStar()
    {
        // Losing a star below 0 demotes to the rank below with 2 stars, so rank 3 with 0 becomes
        // rank 2 with 2. At rank 1 the stars stay at 0.
        account.rankstar--;
        if (account.rankstar < 0)
        {
            if (account.rank > 1)
            {
                account.rankstar = 2;
                account.rank--;
            }
            else
            {
                account.rankstar = 0;
            }
        }
        string s1 = account.rank + "," + account.rankstar;
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE ACCOUNT SET RANK=(?)");
            query.Bind(account.rank + "," + account.rankstar);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    /// <summary>
    /// 增加体力
    /// </summary>
    /// <param name="count">Count.</param>
    /// <param name="newsavedata">是否是新存档</param>
    /// <param name="onlydb">只写数据库</param>
    public void AddPower(int count, bool newsavedata, bool onlydb)
    {
        // Amounts of 0 or less are ignored. No cap is applied, so power can go above MaxPower.
        // onlydb true skips the addition and only writes the current value, and newsavedata true
        // writes whatever the network mode.
        if (count <= 0)
            return;
        if (!onlydb)
        {
            account.power = account.power + count;
            Debug.Log("account.power :" + account.power + "  " + GameManager.GetInstance().MaxPower);
        }
        
        if (newsavedata||NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET Power=" + account.power);
            query.Step();
            query.Release();
            db.Close();
        }
        if (UIManager.GetInstance() != null)
        {
            UIManager.GetInstance().RefreshAccount();
        }
    }

    public void UsePower(int count)
    {
        if (count <= 0)
            return;
        // When spending starts from full power, the recovery start is set to now, so regeneration
        // is timed from this spend.
        if (account.power >= GameManager.GetInstance().MaxPower)
        {
            RefreshPowerRecoverBegin();
        }
        // Power never drops below 0, so 3 minus 5 gives 0.
        account.power = account.power - count;
        if (account.power < 0)
        {
            account.power = 0;
        }
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET Power=" + account.power);
            query.Step();
            query.Release();
            db.Close();
        }
        if (UIManager.GetInstance() != null)
        {
            UIManager.GetInstance().RefreshAccount();
        }
    }

    /// <summary>
    /// 跨天时体力不足则补满
    /// </summary>
    public void SetNextDaypower()
    {
        // A new day fills power to MaxPower only when it is below that; higher power is kept.
        if (account.power < GameManager.GetInstance().MaxPower)
        {
            account.power = GameManager.GetInstance().MaxPower;
            if (NeedSaveLocal("Account"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET Power=" + account.power);
                query.Step();
                query.Release();
                db.Close();
            }
            if (UIManager.GetInstance() != null)
            {
                UIManager.GetInstance().RefreshAccount();
            }
        }
    }

    /// <summary>
    /// 存储体力刷新开始时间
    /// </summary>
    public void RefreshPowerRecoverBegin()
    {
        UnityEngine.Debug.Log("刷新体力开始恢复时间 " + TimeUtil.GetNowTime());
        account.powerRecoverBeginTime = TimeUtil.GetNowTime();
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET PowerRecoverBeginTime=(?)");
            query.Bind(account.powerRecoverBeginTime.ToString());
            query.Step();
            query.Release();
            db.Close();
        }
    }

    public void RefreshAutoSaveTime()
    {
        account.autoSaveTime = TimeUtil.GetNowTime();
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET AutoSaveTime=(?)");
            query.Bind(account.autoSaveTime.ToString());
            query.Step();
            query.Release();
            db.Close();
        }
    }

    /// <summary>
    /// 恢复体力
    /// </summary>
    /// <param name="count">Count.</param>
    /// <param name="time">强制规定的时间.</param>
    public void RecoverPower(int count, DateTime time)
    {
        if (count <= 0)
            return;
        // The recovery time is stored even when power is already full. Power below MaxPower gains
        // count, capped at the maximum: 58 + 5 with a maximum of 60 gives 60.
        account.powerRecoverTime = time;
        if (account.power < GameManager.GetInstance().MaxPower)
        {
            account.power = account.power + count;
            UnityEngine.Debug.Log("恢复体力: " + count + " " + time.ToString("yyyy-MM-dd HH-mm-ss"));
            if (account.power > GameManager.GetInstance().MaxPower)
            {
                account.power = GameManager.GetInstance().MaxPower;
            }
        }
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET Power=(?),PowerRecoverTime=(?)");
            query.Bind(account.power);
            query.Bind(account.powerRecoverTime.ToString());
            query.Step();
            query.Release();
            db.Close();
        }
        if (UIManager.GetInstance() != null)
        {
            UIManager.GetInstance().RefreshAccount();
        }
    }

    /// <summary>
    /// 购买体力
    /// </summary>
    /// <param name="count">Count.</param>
    public void BuyPower(int count)
    {
        if (count <= 0)
            return;
        // If either stored recovery time lies in the future, judged by the Minutes part of each
        // span, both times are reset to now and stored before the purchase is added.
        TimeSpan timespan = TimeUtil.GetNowTime() - (account.powerRecoverTime);
        TimeSpan timespanbegin = TimeUtil.GetNowTime() - (account.powerRecoverBeginTime);
        //避免面板上复用购买漏洞
        if (timespan.Minutes < 0 || timespanbegin.Minutes < 0)
        {
            UnityEngine.Debug.Log("购买体力时，修复时间" + TimeUtil.GetNowTime());
            account.powerRecoverTime = TimeUtil.GetNowTime();
            account.powerRecoverBeginTime = TimeUtil.GetNowTime();
            if (NeedSaveLocal("Account"))
            {
                db.Open(saveData);
                SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET PowerRecoverTime=(?),PowerRecoverBeginTime=(?)");
                query.Bind(account.powerRecoverTime.ToString());
                query.Bind(account.powerRecoverBeginTime.ToString());
                query.Step();
                query.Release();
                db.Close();
            }
        }
        // The bought power goes through AddPower, so it may go above MaxPower.
        AddPower(count, false, false);

    }
    /// <summary>
    /// 设置免费扫荡次数
    /// </summary>
    /// <param name="num">Number.</param>
    public void SetFreeMopUpCount(int num, bool newsavedata, bool onlydb)
    {
        // Follows the same onlydb and newsavedata rules as AddPower.
        if (!onlydb)
        {
            account.freemopupcount = num;
        }
        if (newsavedata || NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET FreeMopUpCount=(?)");
            query.Bind(account.freemopupcount);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    /// <summary>
    /// 设置段位商店刷新状态
    /// </summary>
    public void SetUpdateRankShop(bool add)
    {
        // true counts one more refresh, and false resets the counter, as RefreshDay does each day.
        if (add)
        {
            account.rankShopUpdate++;
        }
        else
        {
            account.rankShopUpdate = 0;
        }
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET RankShopUpdate=(?)");
            query.Bind(account.rankShopUpdate);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    /// <summary>
    /// 设置神秘商店刷新状态
    /// </summary>
    public void SetUpdateMysteryShop(bool add)
    {
        if (add)
        {
            account.mysteryShopUpdate++;
        }
        else
        {
            account.mysteryShopUpdate = 0;
        }
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET MysteryShopUpdate=(?)");
            query.Bind(account.mysteryShopUpdate);
            query.Step();
            query.Release();
            db.Close();
        }
    }

    public void SetCdkUid(string ids)
    {
        account.cdk_uid = ids;
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET cdk_uid=(?)");
            query.Bind(account.cdk_uid);
            query.Step();
            query.Release();
            db.Close();
        }
    }

    /// <summary>
    /// 设置玩家账号ID
    /// </summary>
    /// <param name="acc"></param>
    public void SetAccountID(string acc)
    {
        account.AccountID = acc;
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET AccountID=(?)");
            query.Bind(account.AccountID);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    /// <summary>
    /// 设置玩家历史最高排名
    /// </summary>
    public void SetHighestRank()
    {
        // Adds one to the stored value rather than setting it.
        account.highestRank++;
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET HighestRank=" + account.highestRank);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    public void SetGuide(int guideindex, int value)
    {
        // guideindex is a 0-based index into the guide list. The whole list is written back as a
        // comma list with the trailing comma removed.
        account.guide[guideindex] = value;
        string re = string.Empty;
        for (int i = 0; i < account.guide.Count; i++)
        {
            re = re + account.guide[i] + ",";
        }
        re = re.Remove(re.Length - 1);
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET Guide=(?)");
            query.Bind(re);
            query.Step();
            query.Release();
            db.Close();
        }
    }

    public void SetGuideStep(int guideindex, int step)
    {
        // Works like SetGuide, on the step list.
        account.guidestep[guideindex] = step;
        string re = string.Empty;
        for (int i = 0; i < account.guidestep.Count; i++)
        {
            re = re + account.guidestep[i] + ",";
        }
        re = re.Remove(re.Length - 1);
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET GuideStep=(?)");
            query.Bind(re);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    /// <summary>
    /// 根据传入的prop的值，获得其中的值
    /// </summary>
    /// <returns>The action.</returns>
    /// <param name="prop">Property.</param>
    public string GetAction(string prop)
    {
        // Parses Action on every call, and the key must exist in the JSON.
        LitJson.JsonData temp = LitJson.JsonMapper.ToObject(account.action);
        return temp[prop].ToString();
    }
    /// <summary>
    /// 使用好运抽奖
    /// </summary>
    public void DrawLuckUse()
    {
        // Sets drawLuck to 1 and saves the JSON.
        LitJson.JsonData temp = LitJson.JsonMapper.ToObject(account.action);
        int value = int.Parse(temp["drawLuck"].ToString());
        temp["drawLuck"] = 1;
        SetAction(temp.ToJson(),false,false);
    }

    public void AddPlayDay()
    {
        // Read-modify-write on Action: parse it, change one key, serialise it and store it through
        // SetAction. The helpers below follow the same pattern, and each expects its key to exist.
        LitJson.JsonData temp = LitJson.JsonMapper.ToObject(account.action);
        int value = int.Parse(temp["playdays"].ToString());
        temp["playdays"] = value + 1;
        SetAction(temp.ToJson(), false, false);
    }
    /// <summary>
    /// 每天增加未充值天数
    /// </summary>
    public void AddNoPayDay()
    {
        LitJson.JsonData temp = LitJson.JsonMapper.ToObject(account.action);
        int value = int.Parse(temp["nopayday"].ToString());
        temp["nopayday"] = value + 1;
        SetAction(temp.ToJson(), false, false);
    }

    public void ClearNoPayDay()
    {
        LitJson.JsonData temp = LitJson.JsonMapper.ToObject(account.action);
        int value = int.Parse(temp["nopayday"].ToString());
        temp["nopayday"] = 0;
        SetAction(temp.ToJson(), false, false);
    }
    /// <summary>
    /// 存储充值金额
    /// </summary>
    /// <param name="price"></param>
    public void AddPayCount(int price)
    {
        // Adds the price to the total paid, resets the days without paying, and refreshes the
        // level detail panel's challenge times when the panel is shown.
        LitJson.JsonData temp = LitJson.JsonMapper.ToObject(account.action);
        int value = int.Parse(temp["pay"].ToString());
        bool first = value == 0;
        temp["pay"] = value + price;
        SetAction(temp.ToJson(), false, false);
        ClearNoPayDay();
        if (LevelDetailPanel.GetInstance().gcom != null && LevelDetailPanel.GetInstance().gcom.visible)
        {
            LevelDetailPanel.GetInstance().RefreshChallengeTimes();
        }
    }
    /// <summary>
    /// 添加一天赠送英雄计数,一天只会赠送一个英雄，此处不做限制
    /// </summary>
    public void AddSendHeroCount(int heroID)
    {
        // Records a gifted hero. The total and today's counts go up, the hero id is stored,
        // canshow becomes 0, and the date is set three seconds ahead of now.
        LitJson.JsonData temp = LitJson.JsonMapper.ToObject(account.action);
        int value = int.Parse(temp["sendherocount"].ToString());
        temp["sendherocount"] = value + 1;
        temp["heroID"] = heroID;
        temp["canshow"] = 0;
        value = int.Parse(temp["sendherotoday"].ToString());
        temp["sendherotoday"] = value + 1;
        temp["sendherodate"] = TimeUtil.GetNowTime().AddSeconds(3).ToString();
        SetAction(temp.ToJson(), false, false);
    }
    /// <summary>
    /// 每日数据刷新，清空领取武将ID
    /// </summary>
    public void ClearSendHeroID()
    {
        // Daily reset of the gifted hero id and of today's count.
        LitJson.JsonData temp = LitJson.JsonMapper.ToObject(account.action);
        temp["heroID"] = 0;
        temp["sendherotoday"] = 0;
        SetAction(temp.ToJson(), false, false);
    }
    /// <summary>
    /// 跨天时使赠送武将时间向前一天
    /// </summary>
    void GoNextSendHero()
    {
        LitJson.JsonData temp = LitJson.JsonMapper.ToObject(account.action);
        // Moves the gift date to one day before now, as part of GoNextDay.
        temp["sendherodate"] = TimeUtil.GetNowTime().AddDays(-1).ToString();
        SetAction(temp.ToJson(), false, false);
    }
    /// <summary>
    /// 清零赠送武将计数
    /// </summary>
    public void ClearSendCount()
    {
        // Clears the gift count and shows the gift screen again by setting canshow to 1.
        LitJson.JsonData temp = LitJson.JsonMapper.ToObject(account.action);
        int value = int.Parse(temp["sendherocount"].ToString());
        temp["sendherocount"] = 0;
        temp["canshow"] = 1;
        SetAction(temp.ToJson(), false, false);
    }
    /// <summary>
    /// 增加读档次数
    /// </summary>
    public void AddLoadCount(int num = 1)
    {
        // The Load key is created on first use: a missing key counts as 0, so the first call
        // stores num.
        LitJson.JsonData temp = LitJson.JsonMapper.ToObject(account.action);
        int value = 0;
        if (temp.Keys.Contains("Load"))
        {
            value = int.Parse(temp["Load"].ToString());
        }
        temp["Load"] = value + num;
        SetAction(temp.ToJson(), false, false);
    }
    /// <summary>
    /// 持续动作信息
    /// </summary>
    /// <param name="s">S.</param>
    public void SetAction(string s, bool newsavedata, bool onlydb)
    {
        // onlydb true writes s to the file without changing the in-memory action; newsavedata true
        // writes whatever the network mode.
        if (!onlydb)
        {
            account.action = s;
        }

        if (newsavedata || NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET Action=(?)");
            query.Bind(s);
            query.Step();
            query.Release();
            db.Close();
        }
    }
    /// <summary>
    /// 是否正在AI百战
    /// </summary>
    /// <param name="battling">If set to <c>true</c> battling.</param>
    public void SetAIBattling(bool battling, bool newsavedata, bool onlydb)
    {
        // Stores the flag as 1 or 0; onlydb and newsavedata follow the same rules as in SetAction.
        if (!onlydb)
        {
            if (battling)
                account.isAIBattling = 1;
            else
                account.isAIBattling = 0;
        }
        if (newsavedata || NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE ACCOUNT SET ISAIBATTLING=(?)");
            query.Bind(account.isAIBattling);
            query.Step();
            query.Release();
            db.Close();
        }
    }

    /// <summary>
    /// 设置存档号
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void SetSaveID(int id)
    {
        account.saveid = id;
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET SaveID=(?)");
            query.Bind(id);
            query.Step();
            query.Release();
            db.Close();
        }
    }

    public void SetOldSaveID(int id)
    {
        account.oldsaveid = id;
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET OldSaveID=(?)");
            query.Bind(id);
            query.Step();
            query.Release();
            db.Close();
        }
    }

    /// <summary>
    /// 设置存档账号
    /// </summary>
    /// <param name="s">S.</param>
    public void SetSaveAccount(string s)
    {
        account.saveaccount = s;
        if (NeedSaveLocal("Account"))
        {
            db.Open(saveData);
            SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET SaveAccount=(?)");
            query.Bind(s);
            query.Step();
            query.Release();
            db.Close();
        }
    }

    private void InitShopData(bool onlydb)
    {
        // Fills each shop only if its list is empty, with first set to true so that rows are
        // inserted.
        if (this.rankshopsaves.Count == 0)
        {
            UpdateRankShop(true, onlydb);
        }
        if (this.mysterysaves.Count == 0)
        {
            UpdateMysteryShop(true, onlydb);
        }
    }

    private void LoadCodeToSaveData()
    {
        // Creates and fills the gift-code tables once; each fill runs only when its table has no
        // rows.
        db.Open(saveData);

        SQLiteQuery query = new SQLiteQuery(db, "CREATE TABLE IF NOT EXISTS Code(Code TEXT , Type INTEGER)");
        query.Step();
        query.Release();

        query = new SQLiteQuery(db, "SELECT * FROM Code");
        if (!query.Step())
        {
            query.Release();
            // Codes come from a text resource split on spaces. The first 100 get type 1 and the
            // next 100 type 2, so the resource must hold at least 200 codes. One more code of type
            // 3 follows.
            TextAsset txt = Resources.Load("code") as TextAsset;
            string[] codes = txt.text.Split(' ');
            for (int i = 0; i < 100; i++)
            {
                query = new SQLiteQuery(db, "INSERT INTO Code(Code,Type) VALUES(?,1)");
                query.Bind(codes[i]);
                query.Step();
                query.Release();
            }
            for (int i = 100; i < 200; i++)
            {
                query = new SQLiteQuery(db, "INSERT INTO Code(Code,Type) VALUES(?,2)");
                query.Bind(codes[i]);
                query.Step();
                query.Release();
            }
            query = new SQLiteQuery(db, "INSERT INTO Code(Code,Type) VALUES(?,3)");
            query.Bind("3195827910676599");
            query.Step();
            query.Release();
        }
        else
        {
            query.Release();
        }

        // An extra table holding a single code is created only for one channel name reported by
        // the SDK.
        if (GSDKUnityLib.GSDK.Instance.GSDKChannelName == "HebeGameTV")
        {
            query = new SQLiteQuery(db, "CREATE TABLE IF NOT EXISTS CodeHebe(Code TEXT , Type INTEGER,Used INTEGER)");
            query.Step();
            query.Release();

            query = new SQLiteQuery(db, "SELECT * FROM CodeHebe");
            if (!query.Step())
            {
                query = new SQLiteQuery(db, "INSERT INTO CodeHebe(Code,Type,Used) VALUES(?,2,0)");
                query.Bind("666666");
                query.Step();
                query.Release();
            }
            else
            {
                query.Release();
            }
        }
        query = new SQLiteQuery(db, "CREATE TABLE IF NOT EXISTS CodeNew(Code TEXT , Type INTEGER,Used INTEGER)");
        query.Step();
        query.Release();

        query = new SQLiteQuery(db, "SELECT * FROM CodeNew");
        if (!query.Step())
        {
            // The second resource is split on newlines and 90 lines are read, 30 each for types 4,
            // 5 and 6. Spaces, tabs and line-break characters are stripped from every code.
            TextAsset txt = Resources.Load("codenew") as TextAsset;
            string[] codes = txt.text.Split('\n');
            for (int i = 0; i < 30; i++)
            {
                query = new SQLiteQuery(db, "INSERT INTO CodeNew(Code,Type,Used) VALUES(?,4,0)");
                query.Bind(codes[i].Replace("\n", string.Empty).Replace(" ", string.Empty).Replace("\t", string.Empty).Replace("\r", string.Empty));
                query.Step();
                query.Release();
            }
            for (int i = 30; i < 60; i++)
            {
                query = new SQLiteQuery(db, "INSERT INTO CodeNew(Code,Type,Used) VALUES(?,5,0)");
                query.Bind(codes[i].Replace("\n", string.Empty).Replace(" ", string.Empty).Replace("\t", string.Empty).Replace("\r", string.Empty));
                query.Step();
                query.Release();
            }
            for (int i = 60; i < 90; i++)
            {
                query = new SQLiteQuery(db, "INSERT INTO CodeNew(Code,Type,Used) VALUES(?,6,0)");
                query.Bind(codes[i].Replace("\n", string.Empty).Replace(" ", string.Empty).Replace("\t", string.Empty).Replace("\r", string.Empty));
                query.Step();
                query.Release();
            }
        }
        else
        {
            query.Release();
        }
        db.Close();
    }

    /// <summary>
    /// 使用兑换码,返回类型：0-10ADD-1-30ADD-2-50ADD
    /// </summary>
    /// <returns>The code.</returns>
    /// <param name="s">S.</param>
    public int UseLocalCode(string s)
    {
        // Looks the code up in the Code table first; a hit deletes the row, so the code works
        // once. Then, for the one channel, it checks that channel's table, and then CodeNew; a hit
        // in either sets Used to 1. Returns the stored type, or 0 when the code is unknown or
        // already used.
        db.Open(saveData);
        SQLiteQuery query = new SQLiteQuery(db, "SELECT * FROM Code WHERE Code=(?)");
        query.Bind(s);
        if (query.Step())
        {
            int result = query.GetInteger("Type");
            query.Release();
            query = new SQLiteQuery(db, "DELETE FROM Code WHERE Code=(?)");
            query.Bind(s);
            query.Step();
            query.Release();
            db.Close();
            return result;
        }
        else
        {
            query.Release();
            if (GSDKUnityLib.GSDK.Instance.GSDKChannelName == "HebeGameTV")
            {
                query = new SQLiteQuery(db, "SELECT * FROM CodeHebe WHERE Code=(?) AND Used=0");
                query.Bind(s);
                if (query.Step())
                {
                    int result = query.GetInteger("Type");
                    query.Release();
                    query = new SQLiteQuery(db, "UPDATE CodeHebe Set Used=1 WHERE Code=(?)");
                    query.Bind(s);
                    query.Step();
                    query.Release();
                    db.Close();
                    return result;
                }
                else
                {
                    query.Release();
                }
            }
            query = new SQLiteQuery(db, "SELECT * FROM CodeNew WHERE Code=(?) AND Used=0");
            query.Bind(s);
            if (query.Step())
            {
                int result = query.GetInteger("Type");
                query.Release();
                query = new SQLiteQuery(db, "UPDATE CodeNew Set Used=1 WHERE Code=(?)");
                query.Bind(s);
                query.Step();
                query.Release();
                db.Close();
                return result;
            }
        }
        query.Release();
        db.Close();
        return 0;
    }

    /// <summary>
    /// 设置uid，解档时使用
    /// </summary>
    /// <param name="uid">Uid.</param>
    public void SetUID(string uid)
    {
        // Always written locally, whatever the network mode.
        account.uid = uid;
        db.Open(saveData);
        SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account SET UID=(?)");
        query.Bind(uid);
        query.Step();
        query.Release();
        db.Close();
    }

    /// <summary>
    /// 获得全部本地数据
    /// </summary>
    /// <returns>The all save data.</returns>
    public string GetAllSaveData()
    {
        // Builds one JSON object with a key per table. Each element of a table array is the JSON
        // text from that record's GetJson, stored as a string, which is why RestoreSave parses
        // each element with JsonMapper.ToObject.
        LitJson.JsonData jd = new LitJson.JsonData();
        jd["Account"] = account.GetJson();
        // An empty string given the Array type serialises as an empty array, so a table with no
        // records still appears as [].
        jd["Chest"] = new LitJson.JsonData(string.Empty); jd["Chest"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.chestsaves.Count; i++)
        {
            jd["Chest"].Add(chestsaves[i].GetJson());
        }

        // Country is an empty string while no country record exists.
        jd["Country"] = countrysave == null ? string.Empty : countrysave.GetJson();

        jd["CountryFight"] = new LitJson.JsonData(string.Empty); jd["CountryFight"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.countryfightsaves.Count; i++)
        {
            jd["CountryFight"].Add(countryfightsaves[i].GetJson());
        }
        jd["CountryFightRecord"] = new LitJson.JsonData(string.Empty); jd["CountryFightRecord"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.countryfightrecordsaves.Count; i++)
        {
            jd["CountryFightRecord"].Add(countryfightrecordsaves[i].GetJson());
        }

        jd["CountryMission"] = new LitJson.JsonData(string.Empty); jd["CountryMission"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.countrymissionsaves.Count; i++)
        {
            jd["CountryMission"].Add(countrymissionsaves[i].GetJson());
        }

        jd["CountrySpecialFight"] = new LitJson.JsonData(string.Empty); jd["CountrySpecialFight"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.countryspecialfightsaves.Count; i++)
        {
            jd["CountrySpecialFight"].Add(countryspecialfightsaves[i].GetJson());
        }

        jd["DailyLevel"] = new LitJson.JsonData(string.Empty); jd["DailyLevel"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.dailylevelsaves.Count; i++)
        {
            jd["DailyLevel"].Add(dailylevelsaves[i].GetJson());
        }

        jd["DailyScene"] = new LitJson.JsonData(string.Empty); jd["DailyScene"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.dailyscenesaves.Count; i++)
        {
            // Daily scenes use GetJsonDaily, while the normal scenes below use GetJsonNormal.
            jd["DailyScene"].Add(dailyscenesaves[i].GetJsonDaily());
        }

        jd["DailyTaskProgress"] = dailytaskprogress.GetJson();

        jd["DailyTask"] = new LitJson.JsonData(string.Empty); jd["DailyTask"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.dailytasksaves.Count; i++)
        {
            jd["DailyTask"].Add(dailytasksaves[i].GetJson());
        }

        jd["Equip"] = new LitJson.JsonData(string.Empty); jd["Equip"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.equiplist.Count; i++)
        {
            jd["Equip"].Add(equiplist[i].GetJson());
        }

        jd["EquipPiece"] = new LitJson.JsonData(string.Empty); jd["EquipPiece"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.equippiecesaves.Count; i++)
        {
            jd["EquipPiece"].Add(equippiecesaves[i].GetJson());
        }

        jd["Hero"] = new LitJson.JsonData(string.Empty); jd["Hero"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.herolist.Count; i++)
        {
            jd["Hero"].Add(herolist[i].GetJson());
        }

        jd["HeroPiece"] = new LitJson.JsonData(string.Empty); jd["HeroPiece"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.heropiecesaves.Count; i++)
        {
            jd["HeroPiece"].Add(heropiecesaves[i].GetJson());
        }

        jd["Level"] = new LitJson.JsonData(string.Empty); jd["Level"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.levelsaves.Count; i++)
        {
            jd["Level"].Add(levelsaves[i].GetJson());
        }


        jd["LuckDraw"] = new LitJson.JsonData(string.Empty); jd["LuckDraw"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.luckdrawsaves.Count; i++)
        {
            jd["LuckDraw"].Add(luckdrawsaves[i].GetJson());
        }

        jd["Mapscene"] = new LitJson.JsonData(string.Empty); jd["Mapscene"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.mapscenesaves.Count; i++)
        {
            jd["Mapscene"].Add(mapscenesaves[i].GetJsonNormal());
        }

        jd["Metiarial"] = new LitJson.JsonData(string.Empty); jd["Metiarial"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.materialsaves.Count; i++)
        {
            jd["Metiarial"].Add(materialsaves[i].GetJson());
        }

        jd["Mystery"] = new LitJson.JsonData(string.Empty); jd["Mystery"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.mysterysaves.Count; i++)
        {
            jd["Mystery"].Add(mysterysaves[i].GetJson());
        }

        jd["PayStrList"] = new LitJson.JsonData(string.Empty); jd["PayStrList"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.paystrList.Count; i++)
        {
            jd["PayStrList"].Add(paystrList[i].GetJson());
        }

        jd["RankShop"] = new LitJson.JsonData(string.Empty); jd["RankShop"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.rankshopsaves.Count; i++)
        {
            jd["RankShop"].Add(rankshopsaves[i].GetJson());
        }

        jd["SpecialHero"] = new LitJson.JsonData(string.Empty); jd["SpecialHero"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.specialherolist.Count; i++)
        {
            jd["SpecialHero"].Add(specialherolist[i].GetJson());
        }

        jd["Train"] = new LitJson.JsonData(string.Empty); jd["Train"].SetJsonType(LitJson.JsonType.Array);
        for (int i = 0; i < this.trainsaves.Count; i++)
        {
            jd["Train"].Add(trainsaves[i].GetJson());
        }
        // Logs the size in kilobytes: the text length divided by 1024, with two decimals.
        Debug.Log("存档容量" + (jd.ToJson().Length / 1024.0f).ToString("f2") + "kb");
        return jd.ToJson();
    }
    /// <summary>
    /// 接收后台发来的存档信息，转换为客户端存储信息，方便读档时使用
    /// </summary>
    /// <returns>The save from net.</returns>
    /// <param name="data">Data.</param>
    public SaveData GetSaveFromNet(LitJson.JsonData data)
    {
        // Builds a separate SaveData from backend JSON without touching this instance or the
        // database. It fills levels and the next level, nickname, rank, coin, diamond, power,
        // team, special heroes, heroes and equipment. The new instance is never given a database
        // path here.
        LitJson.JsonData account = LitJson.JsonMapper.ToObject(data["Account"].ToString());
        SaveData savedata = new SaveData();
        for (int i = 0; i < data["Level"].Count; i++)
        {
            LitJson.JsonData temp2 = LitJson.JsonMapper.ToObject(data["Level"][i].ToString());
            LevelSave lsave = new LevelSave();
            lsave.id = int.Parse(temp2["ID"].ToString());
            lsave.star = int.Parse(temp2["Star"].ToString());
            lsave.challengeTimes = int.Parse(temp2["ChallengeTimes"].ToString());
            savedata.levelsaves.Add(lsave);
        }
        // Uses the overload that takes an instance, so the record comes from the new levels rather
        // than this save's.
        int record = GetLevelRecord(savedata);
        int[] nextlevel = GameManager.localdata.GetNextLevel(record);
        if (nextlevel[0] > 0)
        {
            savedata.NewLevelID = nextlevel[0];
            savedata.NewMapSceneID = nextlevel[1];
        }
        savedata.account.nickname = account["NickName"].ToString();

        // Rank again arrives as "rank,star".
        string race = account["Rank"].ToString();
        string[] races = race.Split(',');

        savedata.account.rank = int.Parse(races[0]);
        savedata.account.rankstar = int.Parse(races[1]);
        savedata.account.coin = int.Parse(account["Coin"].ToString());
        savedata.account.diamond = int.Parse(account["Diamond"].ToString());
        savedata.account.power = int.Parse(account["Power"].ToString());

        string namber = account["Team"].ToString();
        string[] numbers = namber.Split(',');
        // At most six team slots are read, as in LoadSaveData.
        for (int i = 0; i < numbers.Length; i++)
        {
            if (i > 5)
                break;
            savedata.account.teamlist.Add(int.Parse(numbers[i]));
        }
        for (int i = 0; i < data["SpecialHero"].Count; i++)
        {
            LitJson.JsonData temp2 = LitJson.JsonMapper.ToObject(data["SpecialHero"][i].ToString());
            SpecialHeroSave shs = new SpecialHeroSave();
            shs.id = int.Parse(temp2["ID"].ToString());
            shs.step = int.Parse(temp2["Step"].ToString());
            shs.lv = int.Parse(temp2["Lv"].ToString());
            shs.on = int.Parse(temp2["IsOn"].ToString()) == 1;
            savedata.specialherolist.Add(shs);
        }
        for (int i = 0; i < data["Hero"].Count; i++)
        {
            LitJson.JsonData temp = LitJson.JsonMapper.ToObject(data["Hero"][i].ToString());
            HeroSave hs = new HeroSave();
            hs.id = int.Parse(temp["ID"].ToString());
            hs.lv = int.Parse(temp["Lv"].ToString());
            hs.star = int.Parse(temp["Star"].ToString());

            string stemps = temp["FixedEquipLv"].ToString();
            string[] stemp = stemps.Split(',');
            for (int j = 0; j < stemp.Length; j++)
            {
                hs.fixedequiplvlist.Add(int.Parse(stemp[j]));
            }
            string stempss = temp["FixedEquipStar"].ToString();
            string[] stempsss = stempss.Split(',');
            for (int j = 0; j < stempsss.Length; j++)
            {
                hs.fixedequipsteplist.Add(int.Parse(stempsss[j]));
            }
            savedata.herolist.Add(hs);
        }
        for (int i = 0; i < data["Equip"].Count; i++)
        {
            LitJson.JsonData temp = LitJson.JsonMapper.ToObject(data["Equip"][i].ToString());
            EquipSave hs = new EquipSave();
            hs.id = int.Parse(temp["ID"].ToString());
            hs.lv = int.Parse(temp["Lv"].ToString());
            hs.star = int.Parse(temp["Star"].ToString());
            hs.host = int.Parse(temp["Host"].ToString());
            savedata.equiplist.Add(hs);
        }
        return savedata;
    }

    /// <summary>
    /// 还原本地存档
    /// </summary>
    /// <returns><c>true</c>, if save was restored, <c>false</c> otherwise.</returns>
    /// <param name="data">Data.</param>
    public bool RestoreSave(LitJson.JsonData data)
    {
        // Replaces the database contents with backend JSON and reloads memory. Everything runs on
        // one open connection: each table is emptied and refilled from its array, and LoadSaveData
        // runs before the close because it needs the open connection. The key names read here,
        // spelling and case included, must match those written by the records' GetJson methods.
        // Returns true.
        db.Open(saveData);
        SQLiteQuery query = new SQLiteQuery(db, "UPDATE Account Set Coin=(?),Diamond=(?),AccountLV=(?),Rank=(?),Power=(?),LoginDate=(?),NickName=(?),Guide=(?),GuideStep=(?),UID=(?),Team=(?),Action=(?),PowerRecoverBeginTime=(?),FreeMopUpCount=(?),IsAIBattling=(?),cdk_uid=(?),AccountID=(?),HighestRank=(?),MaxHistoryFightPower=(?),RankShopUpdate=(?),MysteryShopUpdate=(?),SaveID=(?),SaveAccount=(?),SaveUnlock=(?),OldSaveID=0,PowerRecoverTime=(?)");
        LitJson.JsonData tempAccount = LitJson.JsonMapper.ToObject(data["Account"].ToString());
        query.Bind(int.Parse(tempAccount["Coin"].ToString()));
        query.Bind(int.Parse(tempAccount["Diamond"].ToString()));
        // The bind order follows the placeholders. AccountLV is set to 1 and UID keeps this
        // device's current uid. SaveID, SaveAccount and SaveUnlock later get 0, 0 and 2, and
        // OldSaveID is fixed at 0 in the statement.
        query.Bind(1);
        query.Bind(tempAccount["Rank"].ToString());
        query.Bind(int.Parse(tempAccount["Power"].ToString()));
        query.Bind(tempAccount["LoginDate"].ToString());
        query.Bind(tempAccount["NickName"].ToString());
        query.Bind(tempAccount["Guide"].ToString());
        query.Bind(tempAccount["GuideStep"].ToString());
        query.Bind(account.uid);
        query.Bind(tempAccount["Team"].ToString());
        UnityEngine.Debug.Log(tempAccount["Action"].ToString());
        query.Bind(tempAccount["Action"].ToString());
        query.Bind(tempAccount["PowerRecoverBeginTime"].ToString());
        query.Bind(int.Parse(tempAccount["FreeMopUpCount"].ToString()));
        query.Bind(int.Parse(tempAccount["IsAIBattling"].ToString()));
        query.Bind(tempAccount["cdk_uid"].ToString());
        // AccountID is parsed as an integer here, so it must be numeric text in the JSON.
        query.Bind(int.Parse(tempAccount["AccountID"].ToString()));
        query.Bind(int.Parse(tempAccount["HighestRank"].ToString()));
        query.Bind(int.Parse(tempAccount["MaxHistoryFightPower"].ToString()));
        query.Bind(int.Parse(tempAccount["RankShopUpdate"].ToString()));
        query.Bind(int.Parse(tempAccount["MysteryShopUpdate"].ToString()));
        query.Bind(0);
        query.Bind(0);
        query.Bind(2);
        // Older data without PowerRecoverTime stores 0, the unset marker.
        if (tempAccount.Keys.Contains("PowerRecoverTime"))
        {
            query.Bind(tempAccount["PowerRecoverTime"].ToString());
        }
        else
        {
            query.Bind(0);
        }
        query.Step();
        query.Release();

        query = new SQLiteQuery(db, "DELETE FROM Chest");
        query.Step();
        query.Release();
        for (int i = 0; i < data["Chest"].Count; i++)
        {
            query = new SQLiteQuery(db, "INSERT INTO Chest(ID,Count) VALUES(?,?)");
            LitJson.JsonData chest = LitJson.JsonMapper.ToObject(data["Chest"][i].ToString());
            query.Bind(int.Parse(chest["id"].ToString()));
            query.Bind(int.Parse(chest["count"].ToString()));
            query.Step();
            query.Release();
        }

        LitJson.JsonData country = LitJson.JsonMapper.ToObject(data["Country"].ToString());
        query = new SQLiteQuery(db, "UPDATE Country Set Lv=(?),Exp=(?),CoinMineGetTime=(?),CoinMineMemory=(?),PowerMineGetTime=(?),PowerMineMemory=(?),CityRefreshTime=(?),CityRefreshMineTime=(?),DataInitTime=(?),HasDiamondMission=(?),LastAiFightTime=(?),BoxIndex=(?),RobTimes=(?)");
        // An object with no keys means no country record was saved, so zeros are bound.
        if (country.Keys.Count == 0)
        {
            for (int i = 0; i < 12; i++)
            {
                query.Bind(0);
            }
        }
        else
        {
            query.Bind(int.Parse(country["Lv"].ToString()));
            query.Bind(int.Parse(country["Exp"].ToString()));
            query.Bind(country["coinMineGetTime"].ToString());
            query.Bind(float.Parse(country["coinMineMemory"].ToString()));
            query.Bind(country["PowerMineGetTime"].ToString());
            query.Bind(float.Parse(country["PowerMineMemory"].ToString()));
            query.Bind(country["CityRefreshTime"].ToString());
            query.Bind(country["CityRefrehMineTime"].ToString());
            query.Bind(country["DataInitTime"].ToString());
            query.Bind(int.Parse(country["HasDiamondMission"].ToString()));
            query.Bind(country["LastAiFightTime"].ToString());
            query.Bind(int.Parse(country["BoxIndex"].ToString()));
            // RobTimes is reset to 0 on restore.
            query.Bind(0);
        }
        query.Step();
        query.Release();

        query = new SQLiteQuery(db, "DELETE FROM CountryFight");
        query.Step();
        query.Release();
        for (int i = 0; i < data["CountryFight"].Count; i++)
        {
            LitJson.JsonData tempCountryFight = LitJson.JsonMapper.ToObject(data["CountryFight"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO CountryFight(ID,PlayerId,City,Lv,Exp,Coin,Power,Bad,CoinGetTime,PowerGetTime,StrengthLv) VALUES(?,?,?,?,?,?,?,?,?,?,?)");
            query.Bind(int.Parse(tempCountryFight["ID"].ToString()));
            query.Bind(int.Parse(tempCountryFight["PlayerId"].ToString()));
            query.Bind(int.Parse(tempCountryFight["City"].ToString()));
            query.Bind(int.Parse(tempCountryFight["Lv"].ToString()));
            query.Bind(int.Parse(tempCountryFight["Exp"].ToString()));
            query.Bind(float.Parse(tempCountryFight["Coin"].ToString()));
            query.Bind(float.Parse(tempCountryFight["Power"].ToString()));
            query.Bind(float.Parse(tempCountryFight["Bad"].ToString()));
            query.Bind(tempCountryFight["CoinGetTime"].ToString());
            query.Bind(tempCountryFight["PowerGetTime"].ToString());
            query.Bind(int.Parse(tempCountryFight["StrenthLv"].ToString()));
            query.Step();
            query.Release();
        }

        query = new SQLiteQuery(db, "DELETE FROM CountryFightRecord");
        query.Step();
        query.Release();
        for (int i = 0; i < data["CountryFightRecord"].Count; i++)
        {
            LitJson.JsonData tempFightRecord = LitJson.JsonMapper.ToObject(data["CountryFightRecord"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO CountryFightRecord(ID,PlayerId,RecordType,FightTime,RobbedCoin,RobbedPower) VALUES(?,?,?,?,?,?)");
            query.Bind(int.Parse(tempFightRecord["ID"].ToString()));
            query.Bind(int.Parse(tempFightRecord["PlayerId"].ToString()));
            query.Bind(int.Parse(tempFightRecord["RecordType"].ToString()));
            query.Bind(tempFightRecord["FightTime"].ToString());
            query.Bind(int.Parse(tempFightRecord["RobbedCoin"].ToString()));
            query.Bind(int.Parse(tempFightRecord["RobbedPower"].ToString()));
            query.Step();
            query.Release();
        }

        query = new SQLiteQuery(db, "DELETE FROM CountryMission");
        query.Step();
        query.Release();
        for (int i = 0; i < data["CountryMission"].Count; i++)
        {
            LitJson.JsonData tempMission = LitJson.JsonMapper.ToObject(data["CountryMission"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO CountryMission(ID,HeroId,BeginTime,HadGet,Inde) VALUES(?,?,?,?,?)");
            query.Bind(int.Parse(tempMission["ID"].ToString()));
            query.Bind(tempMission["HeroId"].ToString());
            query.Bind(tempMission["BeginTime"].ToString());
            query.Bind(int.Parse(tempMission["HadGet"].ToString()));
            query.Bind(int.Parse(tempMission["Inde"].ToString()));
            query.Step();
            query.Release();
        }

        query = new SQLiteQuery(db, "DELETE FROM CountrySpecialFight");
        query.Step();
        query.Release();
        if (data.Keys.Contains("CountrySpecialFight"))
        {
            for (int i = 0; i < data["CountrySpecialFight"].Count; i++)
            {
                LitJson.JsonData tempSpecialFight = LitJson.JsonMapper.ToObject(data["CountrySpecialFight"][i].ToString());
                query = new SQLiteQuery(db, "INSERT INTO CountrySpecialFight(ID,SpecialId,SpecialCity,Bad) VALUES(?,?,?,?)");
                query.Bind(int.Parse(tempSpecialFight["ID"].ToString()));
                query.Bind(int.Parse(tempSpecialFight["SpecialId"].ToString()));
                query.Bind(int.Parse(tempSpecialFight["SpecialCity"].ToString()));
                query.Bind(int.Parse(tempSpecialFight["Bad"].ToString()));
                query.Step();
                query.Release();
            }
        }

        query = new SQLiteQuery(db, "DELETE FROM DailyLevel");
        query.Step();
        query.Release();
        for (int i = 0; i < data["DailyLevel"].Count; i++)
        {
            LitJson.JsonData tempLevel = LitJson.JsonMapper.ToObject(data["DailyLevel"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO DailyLevel(ID,Star) VALUES(?,?)");
            query.Bind(int.Parse(tempLevel["ID"].ToString()));
            query.Bind(int.Parse(tempLevel["Star"].ToString()));
            query.Step();
            query.Release();
        }

        query = new SQLiteQuery(db, "DELETE FROM DailyScene");
        query.Step();
        query.Release();
        for (int i = 0; i < data["DailyScene"].Count; i++)
        {
            LitJson.JsonData tempScene = LitJson.JsonMapper.ToObject(data["DailyScene"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO DailyScene(ID,ChallengeTimes) VALUES(?,?)");
            query.Bind(int.Parse(tempScene["ID"].ToString()));
            query.Bind(int.Parse(tempScene["ChallengeTimes"].ToString()));
            query.Step();
            query.Release();
        }

        LitJson.JsonData dailyTaskProgress = LitJson.JsonMapper.ToObject(data["DailyTaskProgress"].ToString());
        query = new SQLiteQuery(db, "UPDATE DailyTaskProgress Set ActiveCount=(?),ArenaFight=(?),ArenaVictory=(?),CountryVictory=(?),MysteryBuyTimes=(?),SpecialHeroUpLvTimes=(?),TrainTimes=(?),CountryMissionSuccessTimes=(?),CountryMissionSendTimes=(?),TreasureTimes=(?),PubTimes=(?),BattleMopUpTimes=(?),RankShopBuyTimes=(?),ChallengeDiffOnce=(?),GodEquipUpLvTimes=(?),EquipUpLvTimes=(?),DrawBoxStat1=(?),DrawBoxStat2=(?),DrawBoxStat3=(?)");
        query.Bind(int.Parse(dailyTaskProgress["ActiveCount"].ToString()));
        query.Bind(int.Parse(dailyTaskProgress["ArenaFight"].ToString()));
        query.Bind(int.Parse(dailyTaskProgress["ArenaVictory"].ToString()));
        query.Bind(int.Parse(dailyTaskProgress["CountryVictory"].ToString()));
        query.Bind(int.Parse(dailyTaskProgress["MysteryBuyTimes"].ToString()));
        query.Bind(int.Parse(dailyTaskProgress["SpecialHeroUpLvTimes"].ToString()));
        query.Bind(int.Parse(dailyTaskProgress["TrainTimes"].ToString()));
        query.Bind(int.Parse(dailyTaskProgress["CountryMissionSuccess"].ToString()));
        query.Bind(int.Parse(dailyTaskProgress["CountryMissionSendTimes"].ToString()));
        query.Bind(int.Parse(dailyTaskProgress["TreasureTimes"].ToString()));
        query.Bind(int.Parse(dailyTaskProgress["PubTimes"].ToString()));
        query.Bind(int.Parse(dailyTaskProgress["BattleMopUpTimes"].ToString()));
        query.Bind(int.Parse(dailyTaskProgress["RankShopBuyTimes"].ToString()));
        query.Bind(dailyTaskProgress["ChallengeDiffOnce"].ToString());
        query.Bind(int.Parse(dailyTaskProgress["GodEquipUpLvTimes"].ToString()));
        query.Bind(int.Parse(dailyTaskProgress["EquipUpLvTimes"].ToString()));
        query.Bind(int.Parse(dailyTaskProgress["DrawBoxStat1"].ToString()));
        query.Bind(int.Parse(dailyTaskProgress["DrawBoxStat2"].ToString()));
        query.Bind(int.Parse(dailyTaskProgress["DrawBoxStat3"].ToString()));
        query.Step();
        query.Release();

        query = new SQLiteQuery(db, "DELETE FROM DailyTasks");
        query.Step();
        query.Release();
        for (int i = 0; i < data["DailyTask"].Count; i++)
        {
            LitJson.JsonData tempDailyTask = LitJson.JsonMapper.ToObject(data["DailyTask"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO DailyTasks(ID,State,BeginTime) VALUES(?,?,?)");
            query.Bind(int.Parse(tempDailyTask["ID"].ToString()));
            query.Bind(int.Parse(tempDailyTask["state"].ToString()));
            query.Bind(tempDailyTask["BeginTime"].ToString());
            query.Step();
            query.Release();
        }

        query = new SQLiteQuery(db, "DELETE FROM Equip");
        query.Step();
        query.Release();
        for (int i = 0; i < data["Equip"].Count; i++)
        {
            LitJson.JsonData tempEquip = LitJson.JsonMapper.ToObject(data["Equip"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO Equip(ID,Lv,Star,Host) VALUES(?,?,?,?)");
            query.Bind(int.Parse(tempEquip["ID"].ToString()));
            query.Bind(int.Parse(tempEquip["Lv"].ToString()));
            query.Bind(int.Parse(tempEquip["Star"].ToString()));
            query.Bind(int.Parse(tempEquip["Host"].ToString()));
            query.Step();
            query.Release();
        }

        query = new SQLiteQuery(db, "DELETE FROM EquipPiece");
        query.Step();
        query.Release();
        for (int i = 0; i < data["EquipPiece"].Count; i++)
        {
            LitJson.JsonData tempEquipPiece = LitJson.JsonMapper.ToObject(data["EquipPiece"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO EquipPiece(ID,Count) VALUES(?,?)");
            query.Bind(int.Parse(tempEquipPiece["ID"].ToString()));
            query.Bind(int.Parse(tempEquipPiece["Count"].ToString()));
            query.Step();
            query.Release();
        }

        query = new SQLiteQuery(db, "DELETE FROM Hero");
        query.Step();
        query.Release();
        for (int i = 0; i < data["Hero"].Count; i++)
        {
            LitJson.JsonData tempHero = LitJson.JsonMapper.ToObject(data["Hero"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO Hero(ID,Lv,Star,Equip,FixedEquipLv,FixedEquipStar) VALUES(?,?,?,?,?,?)");
            query.Bind(int.Parse(tempHero["ID"].ToString()));
            query.Bind(int.Parse(tempHero["Lv"].ToString()));
            query.Bind(int.Parse(tempHero["Star"].ToString()));
            query.Bind(0);
            query.Bind(tempHero["FixedEquipLv"].ToString());
            query.Bind(tempHero["FixedEquipStar"].ToString());
            query.Step();
            query.Release();
        }

        query = new SQLiteQuery(db, "DELETE FROM HeroPiece");
        query.Step();
        query.Release();
        for (int i = 0; i < data["HeroPiece"].Count; i++)
        {
            LitJson.JsonData tempMission = LitJson.JsonMapper.ToObject(data["HeroPiece"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO HeroPiece(ID,Count) VALUES(?,?)");
            query.Bind(int.Parse(tempMission["ID"].ToString()));
            query.Bind(int.Parse(tempMission["Count"].ToString()));
            query.Step();
            query.Release();
        }

        query = new SQLiteQuery(db, "DELETE FROM Level");
        query.Step();
        query.Release();
        for (int i = 0; i < data["Level"].Count; i++)
        {
            LitJson.JsonData tempLevel = LitJson.JsonMapper.ToObject(data["Level"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO Level(ID,Star,ChallengeTimes) VALUES(?,?,?)");
            query.Bind(int.Parse(tempLevel["ID"].ToString()));
            query.Bind(int.Parse(tempLevel["Star"].ToString()));
            query.Bind(int.Parse(tempLevel["ChallengeTimes"].ToString()));
            query.Step();
            query.Release();
        }

        query = new SQLiteQuery(db, "DELETE FROM LuckDraw");
        query.Step();
        query.Release();
        for (int i = 0; i < data["LuckDraw"].Count; i++)
        {
            LitJson.JsonData tempLuckdraw = LitJson.JsonMapper.ToObject(data["LuckDraw"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO LuckDraw(ID,InfoId,Stat) VALUES(?,?,?)");
            query.Bind(int.Parse(tempLuckdraw["ID"].ToString()));
            query.Bind(int.Parse(tempLuckdraw["InfoId"].ToString()));
            query.Bind(tempLuckdraw["Stat"].ToString());
            query.Step();
            query.Release();
        }


        query = new SQLiteQuery(db, "DELETE FROM Mapscene");
        query.Step();
        query.Release();
        for (int i = 0; i < data["Mapscene"].Count; i++)
        {
            LitJson.JsonData tempMapscene = LitJson.JsonMapper.ToObject(data["Mapscene"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO Mapscene(ID,BoxRewardStat) VALUES(?,?)");
            query.Bind(int.Parse(tempMapscene["ID"].ToString()));
            query.Bind(int.Parse(tempMapscene["BoxRewardStat"].ToString()));
            query.Step();
            query.Release();
        }

        query = new SQLiteQuery(db, "DELETE FROM Metiarial");
        query.Step();
        query.Release();
        for (int i = 0; i < data["Metiarial"].Count; i++)
        {
            LitJson.JsonData tempMaterial = LitJson.JsonMapper.ToObject(data["Metiarial"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO Metiarial(ID,Count) VALUES(?,?)");
            query.Bind(int.Parse(tempMaterial["ID"].ToString()));
            query.Bind(int.Parse(tempMaterial["Count"].ToString()));
            query.Step();
            query.Release();
        }

        query = new SQLiteQuery(db, "DELETE FROM Mystery");
        query.Step();
        query.Release();
        for (int i = 0; i < data["Mystery"].Count; i++)
        {
            LitJson.JsonData tempMystery = LitJson.JsonMapper.ToObject(data["Mystery"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO Mystery(ID,InfoID,ItemID,Count,Buy) VALUES(?,?,?,?,?)");
            query.Bind(int.Parse(tempMystery["ID"].ToString()));
            query.Bind(int.Parse(tempMystery["InfoID"].ToString()));
            query.Bind(int.Parse(tempMystery["ItemID"].ToString()));
            query.Bind(int.Parse(tempMystery["Count"].ToString()));
            query.Bind(int.Parse(tempMystery["Buy"].ToString()));
            query.Step();
            query.Release();
        }

        query = new SQLiteQuery(db, "DELETE FROM PayStrList");
        query.Step();
        query.Release();
        for (int i = 0; i < data["PayStrList"].Count; i++)
        {
            LitJson.JsonData tempPayStr = LitJson.JsonMapper.ToObject(data["PayStrList"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO PayStrList(OrderIDStr,PropID,Count) VALUES(?,?,?)");
            query.Bind(tempPayStr["OrderIDStr"].ToString());
            query.Bind(tempPayStr["PropID"].ToString());
            query.Bind(int.Parse(tempPayStr["Count"].ToString()));
            query.Step();
            query.Release();
        }

        query = new SQLiteQuery(db, "DELETE FROM RankShop");
        query.Step();
        query.Release();
        for (int i = 0; i < data["RankShop"].Count; i++)
        {
            LitJson.JsonData tempRankShop = LitJson.JsonMapper.ToObject(data["RankShop"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO RankShop(ID,InfoID,ItemID,Count,Buy) VALUES(?,?,?,?,?)");
            query.Bind(int.Parse(tempRankShop["ID"].ToString()));
            query.Bind(int.Parse(tempRankShop["InfoID"].ToString()));
            query.Bind(int.Parse(tempRankShop["ItemID"].ToString()));
            query.Bind(int.Parse(tempRankShop["Count"].ToString()));
            query.Bind(int.Parse(tempRankShop["Buy"].ToString()));
            query.Step();
            query.Release();
        }

        query = new SQLiteQuery(db, "DELETE FROM SpecialHero");
        query.Step();
        query.Release();
        for (int i = 0; i < data["SpecialHero"].Count; i++)
        {
            LitJson.JsonData tempSpecialHero = LitJson.JsonMapper.ToObject(data["SpecialHero"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO SpecialHero(ID,Step,Lv,IsOn) VALUES(?,?,?,?)");
            query.Bind(int.Parse(tempSpecialHero["ID"].ToString()));
            query.Bind(int.Parse(tempSpecialHero["Step"].ToString()));
            query.Bind(int.Parse(tempSpecialHero["Lv"].ToString()));
            query.Bind(int.Parse(tempSpecialHero["IsOn"].ToString()));
            query.Step();
            query.Release();

        }

        query = new SQLiteQuery(db, "DELETE FROM Train");
        query.Step();
        query.Release();
        for (int i = 0; i < data["Train"].Count; i++)
        {
            LitJson.JsonData tempTrain = LitJson.JsonMapper.ToObject(data["Train"][i].ToString());
            query = new SQLiteQuery(db, "INSERT INTO Train(ID,HeroID,TrainTime,TargetLv,MonsterID) VALUES(?,?,?,?,?)");
            query.Bind(int.Parse(tempTrain["ID"].ToString()));
            query.Bind(int.Parse(tempTrain["HeroID"].ToString()));
            // A missing train time is replaced by a fixed past date, so the slot's time can still
            // be parsed.
            if (tempTrain["TrainTime"] == null)
            {
                query.Bind(new DateTime(2020, 1, 1).ToString());
            }
            else
            {
                query.Bind(tempTrain["TrainTime"].ToString());
            }
            query.Bind(int.Parse(tempTrain["TargetLv"].ToString()));
            query.Bind(0);
            query.Step();
            query.Release();
        }
        // Reloads every list from the rewritten tables while the connection opened at the start is
        // still open.
        this.LoadSaveData();
        db.Close();
        return true;
    }

    /// <summary>
    /// 根据名字，获得某一个名称的数据
    /// </summary>
    /// <returns>The json by name.</returns>
    /// <param name="name">Name.</param>
    public string GetJsonByName(string name)
    {
        // Serialises one table by name in the same way as GetAllSaveData. Account, Country and
        // DailyTaskProgress return their single JSON text directly, and unknown names return an
        // empty string.
        LitJson.JsonData jd = new LitJson.JsonData(string.Empty); jd.SetJsonType(LitJson.JsonType.Array);
        switch (name)
        {
            case "Account":
                return account.GetJson();
            case "Chest":
                for (int i = 0; i < this.chestsaves.Count; i++)
                {
                    jd.Add(chestsaves[i].GetJson());
                }
                return jd.ToJson();
            case "Country":
                return countrysave == null ? string.Empty : countrysave.GetJson();
            case "CountryFight":
                for (int i = 0; i < this.countryfightsaves.Count; i++)
                {
                    jd.Add(countryfightsaves[i].GetJson());
                }
                return jd.ToJson();
            case "CountryFightRecord":
                for (int i = 0; i < this.countryfightrecordsaves.Count; i++)
                {
                    jd.Add(countryfightrecordsaves[i].GetJson());
                }
                return jd.ToJson();
            case "CountrySpecialFight":
                for (int i = 0; i < this.countryspecialfightsaves.Count; i++)
                {
                    jd.Add(countryspecialfightsaves[i].GetJson());
                }
                return jd.ToJson();
            case "CountryMission":
                for (int i = 0; i < this.countrymissionsaves.Count; i++)
                {
                    jd.Add(countrymissionsaves[i].GetJson());
                }
                return jd.ToJson();
            case "DailyLevel":
                for (int i = 0; i < this.dailylevelsaves.Count; i++)
                {
                    jd.Add(dailylevelsaves[i].GetJson());
                }
                return jd.ToJson();
            case "DailyScene":
                for (int i = 0; i < this.dailyscenesaves.Count; i++)
                {
                    jd.Add(dailyscenesaves[i].GetJsonDaily());
                }
                return jd.ToJson();
            case "DailyTaskProgress":
                return dailytaskprogress.GetJson();
            case "DailyTask":
                for (int i = 0; i < this.dailytasksaves.Count; i++)
                {
                    jd.Add(dailytasksaves[i].GetJson());
                }
                UnityEngine.Debug.Log(jd.ToJson());
                return jd.ToJson();
            case "Equip":
                for (int i = 0; i < this.equiplist.Count; i++)
                {
                    jd.Add(equiplist[i].GetJson());
                }
                return jd.ToJson();
            case "EquipPiece":
                for (int i = 0; i < this.equippiecesaves.Count; i++)
                {
                    jd.Add(equippiecesaves[i].GetJson());
                }
                return jd.ToJson();
            case "Hero":
                for (int i = 0; i < this.herolist.Count; i++)
                {
                    jd.Add(herolist[i].GetJson());
                }
                return jd.ToJson();
            case "HeroPiece":
                for (int i = 0; i < this.heropiecesaves.Count; i++)
                {
                    jd.Add(heropiecesaves[i].GetJson());
                }
                return jd.ToJson();
            case "Level":
                for (int i = 0; i < this.levelsaves.Count; i++)
                {
                    jd.Add(levelsaves[i].GetJson());
                }
                return jd.ToJson();
            case "LuckDraw":
                for (int i = 0; i < this.luckdrawsaves.Count; i++)
                {
                    jd.Add(luckdrawsaves[i].GetJson());
                }
                return jd.ToJson();
            case "Mapscene":
                for (int i = 0; i < this.mapscenesaves.Count; i++)
                {
                    jd.Add(mapscenesaves[i].GetJsonNormal());
                }
                return jd.ToJson();
            case "Metiarial":
                for (int i = 0; i < this.materialsaves.Count; i++)
                {
                    jd.Add(materialsaves[i].GetJson());
                }
                return jd.ToJson();
            case "Mystery":
                for (int i = 0; i < this.mysterysaves.Count; i++)
                {
                    jd.Add(mysterysaves[i].GetJson());
                }
                return jd.ToJson();
            case "PayStrList":
                for (int i = 0; i < this.paystrList.Count; i++)
                {
                    jd.Add(paystrList[i].GetJson());
                }
                return jd.ToJson();
            case "RankShop":
                for (int i = 0; i < this.rankshopsaves.Count; i++)
                {
                    jd.Add(rankshopsaves[i].GetJson());
                }
                return jd.ToJson();
            case "SpecialHero":
                for (int i = 0; i < this.specialherolist.Count; i++)
                {
                    jd.Add(specialherolist[i].GetJson());
                }
                return jd.ToJson();
            case "Train":
                for (int i = 0; i < this.trainsaves.Count; i++)
                {
                    jd.Add(trainsaves[i].GetJson());
                }
                return jd.ToJson();
            default:
                return string.Empty;
        }
    }



    bool isContainsColumnInTheSaveData(string tableName, string column)
    {
        // Uses its own connection, so the shared one stays untouched. Returns true only when the
        // query runs and returns a row. An exception from the query is caught and gives false, and
        // so does an empty table.
        SQLiteDB dB = new SQLiteDB();
        dB.Open(saveData);
        try
        {
            SQLiteQuery query = new SQLiteQuery(dB, "select " + column + " from " + tableName);
            if (query.Step())
            {
                query.Release();
                dB.Close();
                return true;
            }
            else
            {
                query.Release();
                dB.Close();
                return false;
            }
        }
        catch (Exception)
        {
            dB.Close();
            return false;
        }
    }

    void CreatNewColumnToSaveData(string tableName, string column, string sqlType)
    {
        SQLiteDB dB = new SQLiteDB();
        dB.Open(saveData);
        // Adds the column with default 0, so existing rows read 0 in it.
        SQLiteQuery query = new SQLiteQuery(dB, "alter table " + tableName + " add " + column + " " + sqlType + " default 0");
        query.Step();
        query.Release();
        dB.Close();
    }
}
