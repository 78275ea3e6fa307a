// Stand-in for the game server: the 25 endpoints and their rules (gold, ingots, cars, levels, battles, rankings, takeover, purchases).
using System.Security.Cryptography;
using System.Text;
using LitJson;

namespace GameServer;

public partial class Server
{
    /// <summary>Gold granted once per user for the store review (battle/end offers it, review/reward pays it).</summary>
    public const long REVIEW_GOLD = 1000;
    /// <summary>Chest multiplier offered for watching an ad after a cleared battle.</summary>
    public const int ADS_TREASURE_RATE = 2;
    /// <summary>Length of a gold boost bought with ingots (the client counts down mm:ss, so under an hour).</summary>
    public const long BOOST_SECONDS = 30 * 60;
    /// <summary>Days a takeover code stays valid.</summary>
    public const long TAKEOVER_DAYS = 7;

    /// <summary>
    /// The shop: store products (ingots for yen, storeProductId set) and ingot-use items (storeProductId empty,
    /// price = ingotUseId 1/2 gold, 3 boost; ingot = cost).
    /// </summary>
    private static readonly (int id, string productId, string storeProductId, long ingot, long gold, int price, int imgId, string title)[] Shop =
    {
        (1, "ingot_10", "sku.ingot.10", 10, 0, 120, 0, "10 ingots"),
        (2, "ingot_50", "sku.ingot.50", 50, 0, 600, 1, "50 ingots"),
        (3, "ingot_100", "sku.ingot.100", 100, 0, 1200, 2, "100 ingots"),
        (4, "gold_50000", "", 10, 50000, 1, 3, "50,000 gold"),
        (5, "gold_500000", "", 80, 500000, 2, 4, "500,000 gold"),
        (6, "boost", "", 20, 0, 3, 5, "Gold boost 30 min"),
    };

    /// <summary>Monthly yen limit of store purchases by ageType (1 under 16, 2 16-19, 3 20 and over = none).</summary>
    private static long MonthlyLimit(long ageType) { return ageType == 1 ? 5000 : ageType == 2 ? 10000 : long.MaxValue; }

    /// <summary>Codes code/exec accepts (from a link into the app), each usable once per user.</summary>
    private static readonly (int codeId, string code, long gold, long freeIngot)[] Codes =
    {
        (1, "WELCOME", 1000, 0),
        (2, "INGOT10", 0, 10),
    };

    /// <summary>
    /// Banners user/create and user/info hand the client, drawn by rate: type 1 the image common/banner/NNNN, whose tap opens
    /// its url (a page of this server), type 2 the Eball native banner.
    /// </summary>
    private static readonly (int bannerId, int bannerType, int bannerImageId, string url, int rate)[] Banners =
    {
        (1, 1, 1, "info/banner/1", 9),
        (2, 2, 0, "", 1),
    };

    /// <summary>Names of the client's SystemLanguage values, shown as the ranking's country.</summary>
    private static readonly string[] Languages = ("Afrikaans,Arabic,Basque,Belarusian,Bulgarian,Catalan,Chinese,Czech,Danish,Dutch,English," +
        "Estonian,Faroese,Finnish,French,German,Greek,Hebrew,Hungarian,Icelandic,Indonesian,Italian,Japanese,Korean,Latvian," +
        "Lithuanian,Norwegian,Polish,Portuguese,Romanian,Russian,SerboCroatian,Slovak,Slovenian,Spanish,Swedish,Thai," +
        "Turkish,Ukrainian,Vietnamese,ChineseSimplified,ChineseTraditional,Unknown").Split(',');

    private Dictionary<string, Func<Req, object>> Handlers()
    {
        return new Dictionary<string, Func<Req, object>>
        {
            ["domain/get"] = DomainGet,
            ["user/create"] = UserCreate,
            ["user/info"] = UserInfo,
            ["user/rename"] = UserRename,
            ["garage/list"] = GarageList,
            ["garage/buy"] = GarageBuy,
            ["garage/upgrade"] = GarageUpgrade,
            ["gamelv/buy"] = GameLvBuy,
            ["battle/start"] = BattleStart,
            ["battle/cancel"] = BattleCancel,
            ["battle/end"] = BattleEnd,
            ["battle/viewads"] = BattleViewAds,
            ["review/reward"] = ReviewReward,
            ["shop/list"] = ShopList,
            ["store/purchase"] = StorePurchase,
            ["ingot/usegold"] = IngotUseGold,
            ["ingot/useboost"] = IngotUseBoost,
            ["ranking/list"] = RankingList,
            ["takeover/create"] = TakeoverCreate,
            ["takeover/submit"] = TakeoverSubmit,
            ["code/exec"] = CodeExec,
            ["debug/addfreeingot"] = DebugAddFreeIngot,
            ["debug/addgold"] = DebugAddGold,
            ["debug/boostend"] = DebugBoostEnd,
            ["debug/updatecar"] = DebugUpdateCar,
        };
    }

    // ---------------------------------------------------------------- helpers

    private Dictionary<string, object> User(Req r)
    {
        var user = _db.Row("SELECT * FROM users WHERE id = @p0", r.UserId);
        if (user == null) throw new Refusal("unknown user " + r.UserId, RES_ERROR_AUTH, ERROR_AUTH);
        return user;
    }

    private static long L(Dictionary<string, object> row, string col) { return row[col] == null ? 0 : Convert.ToInt64(row[col]); }

    private static string RandomText(int length, string alphabet)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < length; i++) sb.Append(alphabet[RandomNumberGenerator.GetInt32(alphabet.Length)]);
        return sb.ToString();
    }

    /// <summary>Parses "id,count|id,count" (kills, drops, upgrades); empty parts are skipped, repeated ids add up.</summary>
    private static Dictionary<long, long> Pairs(string text)
    {
        var d = new Dictionary<long, long>();
        foreach (string part in (text ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] kv = part.Split(',');
            if (kv.Length != 2 || !long.TryParse(kv[0], out long k) || !long.TryParse(kv[1], out long v))
                throw new Refusal("malformed list: " + text);
            d[k] = d.GetValueOrDefault(k) + v;
        }
        return d;
    }

    private static string PairText(IEnumerable<KeyValuePair<long, long>> pairs)
    {
        return string.Join("|", pairs.Select(p => p.Key + "," + p.Value));
    }

    private bool Boosted(Dictionary<string, object> user) { return L(user, "boost_end") > Clock(); }

    private long MaxUnlockedLv(long userId) { return _db.Long("SELECT MAX(game_lv_id) FROM game_lvs WHERE user_id = @p0", userId); }

    /// <summary>Takes ingots, free ones first; refuses when the player has too few.</summary>
    private void SpendIngots(Dictionary<string, object> user, long cost)
    {
        long free = L(user, "free_ingot"), paid = L(user, "ingot");
        if (cost < 0 || free + paid < cost) throw new Refusal("not enough ingots");
        long fromFree = Math.Min(free, cost);
        _db.Exec("UPDATE users SET free_ingot = @p0, ingot = @p1 WHERE id = @p2", free - fromFree, paid - (cost - fromFree), user["id"]);
    }

    /// <summary>Takes gold; refuses when the player has too little. Returns what is left.</summary>
    private long SpendGold(Dictionary<string, object> user, long cost)
    {
        long gold = L(user, "gold") - cost;
        if (gold < 0) throw new Refusal("not enough gold");
        _db.Exec("UPDATE users SET gold = @p0 WHERE id = @p1", gold, user["id"]);
        return gold;
    }

    private Dictionary<string, object> Reload(Dictionary<string, object> user) { return _db.Row("SELECT * FROM users WHERE id = @p0", user["id"]); }

    private List<object> CarList(long userId)
    {
        return _db.Rows("SELECT car_id, lv FROM cars WHERE user_id = @p0 ORDER BY car_id", userId)
            .Select(c => (object)J("carId", L(c, "car_id"), "carLv", L(c, "lv"))).ToList();
    }

    /// <summary>The user/create and user/info reply.</summary>
    private object UserJson(Dictionary<string, object> user, bool withKey)
    {
        long id = L(user, "id");
        var lvs = new List<object>();
        foreach (var lv in _db.Rows("SELECT game_lv_id, clear FROM game_lvs WHERE user_id = @p0 ORDER BY game_lv_id", id))
        {
            var cars = _db.Rows("SELECT car_id, clear, best_score, best_gold FROM game_lv_cars WHERE user_id = @p0 AND game_lv_id = @p1 ORDER BY car_id",
                    id, lv["game_lv_id"])
                .Select(c => (object)J("carId", L(c, "car_id"), "clear", L(c, "clear"), "bestScore", L(c, "best_score"), "bestGold", L(c, "best_gold")))
                .ToList();
            lvs.Add(J("gameLvId", L(lv, "game_lv_id"), "clear", L(lv, "clear"), "gameLvCars", cars));
        }
        var ret = J("userId", id, "userName", user["name"], "gameLvId", MaxUnlockedLv(id),
            "gold", L(user, "gold"), "freeIngot", L(user, "free_ingot"), "ingot", L(user, "ingot"),
            "selectGameLv", L(user, "select_game_lv"), "selectCarId", L(user, "select_car_id"),
            "gameLvs", lvs, "cars", CarList(id), "ageType", L(user, "age_type"),
            "banners", Banners.Select(b => (object)J("bannerId", b.bannerId, "bannerType", b.bannerType, "bannerImageId", b.bannerImageId,
                "url", b.url.Length > 0 ? BaseUrl + b.url : "", "rate", b.rate)).ToList());
        if (withKey)
        {
            ret["key"] = user["key"];
            ret["iv"] = user["iv"];
        }
        return ret;
    }

    // ---------------------------------------------------------------- domain / user

    /// <summary>Points the API and the data server at this server's own address.</summary>
    private object DomainGet(Req r)
    {
        return J("webDomain", BaseUrl, "webFolder", "", "dataDomain", BaseUrl, "dataFolder", DataFolder);
    }

    /// <summary>New user with its own key/iv, the first game level, and the free level-1 cars (else the first car).</summary>
    private object UserCreate(Req r)
    {
        const string alnum = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        _db.Exec("INSERT INTO users (key, iv, language) VALUES (@p0, @p1, @p2)",
            RandomText(32, alnum), RandomText(32, alnum), r.Int("systemLanguage"));
        long id = _db.Long("SELECT last_insert_rowid()");
        long firstLv = _master.Long("SELECT MIN(game_lv_id) FROM lm_game_lv_data");
        var starters = _master.Rows("SELECT car_id FROM lm_car_data WHERE lv = 1 AND gold = 0 AND unlock_game_lv <= @p0 ORDER BY car_id", firstLv);
        if (starters.Count == 0) starters = _master.Rows("SELECT MIN(car_id) AS car_id FROM lm_car_data");
        foreach (var car in starters) _db.Exec("INSERT INTO cars VALUES (@p0, @p1, 1)", id, car["car_id"]);
        _db.Exec("INSERT INTO game_lvs (user_id, game_lv_id) VALUES (@p0, @p1)", id, firstLv);
        _db.Exec("UPDATE users SET name = @p0, select_game_lv = @p1, select_car_id = @p2 WHERE id = @p3",
            "Player" + id, firstLv, starters[0]["car_id"], id);
        return UserJson(_db.Row("SELECT * FROM users WHERE id = @p0", id), true);
    }

    private object UserInfo(Req r)
    {
        var user = User(r);
        _db.Exec("UPDATE users SET language = @p0 WHERE id = @p1", r.Int("systemLanguage"), user["id"]);
        return UserJson(user, false);
    }

    /// <summary>success 1 when the name is 1-24 characters (36 UTF-8 bytes) without control characters, else 0.</summary>
    private object UserRename(Req r)
    {
        var user = User(r);
        string name = r.Str("name").Trim();
        bool ok = name.Length >= 1 && name.Length <= 24 && Encoding.UTF8.GetByteCount(name) <= 36 && !name.Any(char.IsControl);
        if (ok) _db.Exec("UPDATE users SET name = @p0 WHERE id = @p1", name, user["id"]);
        return J("success", ok ? 1 : 0);
    }

    // ---------------------------------------------------------------- garage / levels

    private object GarageList(Req r)
    {
        var user = User(r);
        return J("boostEndTime", Boosted(user) ? L(user, "boost_end") : 0L, "cars", CarList(L(user, "id")));
    }

    /// <summary>Buys a car at level 1 for its master price, once its unlock level is unlocked.</summary>
    private object GarageBuy(Req r)
    {
        var user = User(r);
        int carId = r.Int("carId");
        var car = _master.Row("SELECT gold, unlock_game_lv FROM lm_car_data WHERE car_id = @p0 AND lv = 1", carId);
        if (car == null) throw new Refusal("no such car " + carId);
        if (_db.Long("SELECT COUNT(*) FROM cars WHERE user_id = @p0 AND car_id = @p1", user["id"], carId) > 0)
            throw new Refusal("car already owned");
        if (L(car, "unlock_game_lv") > MaxUnlockedLv(L(user, "id"))) throw new Refusal("car still locked");
        long gold = SpendGold(user, L(car, "gold"));
        _db.Exec("INSERT INTO cars VALUES (@p0, @p1, 1)", user["id"], carId);
        return J("carId", carId, "carLv", 1, "gold", gold);
    }

    /// <summary>"carId,targetLv|..." absolute levels; charges the master gold of every level step, all or nothing.</summary>
    private object GarageUpgrade(Req r)
    {
        var user = User(r);
        long cost = 0;
        var targets = Pairs(r.Str("cars"));
        foreach (var t in targets)
        {
            long lv = _db.Long("SELECT lv FROM cars WHERE user_id = @p0 AND car_id = @p1", user["id"], t.Key);
            if (lv == 0) throw new Refusal("car not owned " + t.Key);
            long max = _master.Long("SELECT MAX(lv) FROM lm_car_data WHERE car_id = @p0", t.Key);
            if (t.Value < lv || t.Value > max) throw new Refusal("bad level " + t.Value + " for car " + t.Key);
            cost += _master.Long("SELECT SUM(gold) FROM lm_car_data WHERE car_id = @p0 AND lv > @p1 AND lv <= @p2", t.Key, lv, t.Value);
        }
        long gold = SpendGold(user, cost);
        foreach (var t in targets) _db.Exec("UPDATE cars SET lv = @p0 WHERE user_id = @p1 AND car_id = @p2", t.Value, user["id"], t.Key);
        return J("gold", gold);
    }

    /// <summary>Unlocks a game level for its master cost (cost_type 1 gold, 2 ingots).</summary>
    private object GameLvBuy(Req r)
    {
        var user = User(r);
        int lvId = r.Int("gameLvId");
        var lv = _master.Row("SELECT cost_type, cost FROM lm_game_lv_data WHERE game_lv_id = @p0", lvId);
        if (lv == null) throw new Refusal("no such game level " + lvId);
        if (_db.Long("SELECT COUNT(*) FROM game_lvs WHERE user_id = @p0 AND game_lv_id = @p1", user["id"], lvId) > 0)
            throw new Refusal("game level already unlocked");
        if (L(lv, "cost_type") == 2) SpendIngots(user, L(lv, "cost"));
        else SpendGold(user, L(lv, "cost"));
        _db.Exec("INSERT INTO game_lvs (user_id, game_lv_id) VALUES (@p0, @p1)", user["id"], lvId);
        user = Reload(user);
        return J("gameLvId", lvId, "gold", L(user, "gold"), "freeGold", 0L);
    }

    // ---------------------------------------------------------------- battle

    /// <summary>Opens a battle on an unlocked level with an owned car (an earlier open one is dropped) and keeps the selection.</summary>
    private object BattleStart(Req r)
    {
        var user = User(r);
        int lv = r.Int("gameLv"), carId = r.Int("carId");
        if (_db.Long("SELECT COUNT(*) FROM game_lvs WHERE user_id = @p0 AND game_lv_id = @p1", user["id"], lv) == 0)
            throw new Refusal("game level " + lv + " is locked");
        if (_db.Long("SELECT COUNT(*) FROM cars WHERE user_id = @p0 AND car_id = @p1", user["id"], carId) == 0)
            throw new Refusal("car " + carId + " not owned");
        int boost = Boosted(user) ? 1 : 0;
        _db.Exec("UPDATE battles SET state = 2 WHERE user_id = @p0 AND state = 0", user["id"]);
        _db.Exec("INSERT INTO battles (user_id, game_lv_id, car_id, is_boost) VALUES (@p0, @p1, @p2, @p3)", user["id"], lv, carId, boost);
        _db.Exec("UPDATE users SET select_game_lv = @p0, select_car_id = @p1 WHERE id = @p2", lv, carId, user["id"]);
        return J("isBoost", boost);
    }

    /// <summary>Drops the open battle: status 1 when there was one, else 0.</summary>
    private object BattleCancel(Req r)
    {
        var user = User(r);
        return J("status", _db.Exec("UPDATE battles SET state = 2 WHERE user_id = @p0 AND state = 0", user["id"]) > 0 ? 1 : 0);
    }

    /// <summary>
    /// Ends the open battle. score = kills x object score; gold = kills x reward gold + (when cleared) drops x chest
    /// gold, doubled under a boost. A clear unlocks the next level. Best score/gold per level and car feed the rankings.
    /// </summary>
    private object BattleEnd(Req r)
    {
        var user = User(r);
        long userId = L(user, "id");
        var battle = _db.Row("SELECT * FROM battles WHERE user_id = @p0 AND state = 0 ORDER BY id DESC LIMIT 1", userId);
        if (battle == null) throw new Refusal("no battle in progress");
        bool clear = r.Int("clear") == 1;
        long lvId = L(battle, "game_lv_id"), carId = L(battle, "car_id"), mult = L(battle, "is_boost") != 0 ? 2 : 1;

        long score = 0, gold = 0;
        foreach (var kill in Pairs(r.Str("killObjectStr")))
        {
            var obj = _master.Row("SELECT reward_type, reward_num, score FROM lm_object_status WHERE id = @p0", kill.Key);
            if (obj == null) continue;
            score += kill.Value * L(obj, "score");
            if (L(obj, "reward_type") == 0) gold += kill.Value * L(obj, "reward_num");
        }
        var drops = new List<KeyValuePair<long, long>>();
        if (clear)
        {
            foreach (var drop in Pairs(r.Str("dropObjectStr")))
            {
                long chestGold = _master.Long("SELECT gold FROM lm_treasure_chest WHERE treasure_chest_id = @p0", drop.Key);
                if (chestGold < 1 || drop.Value < 1) continue;
                gold += drop.Value * chestGold;
                drops.Add(drop);
            }
        }
        gold *= mult;

        long unlock = 0;
        if (clear)
        {
            _db.Exec("UPDATE game_lvs SET clear = 1 WHERE user_id = @p0 AND game_lv_id = @p1", userId, lvId);
            long next = _master.Long("SELECT MIN(game_lv_id) FROM lm_game_lv_data WHERE game_lv_id > @p0", lvId);
            if (next > 0 && _db.Exec("INSERT OR IGNORE INTO game_lvs (user_id, game_lv_id) VALUES (@p0, @p1)", userId, next) > 0)
                unlock = next;
        }
        _db.Exec(@"INSERT INTO game_lv_cars VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)
            ON CONFLICT (user_id, game_lv_id, car_id) DO UPDATE SET clear = MAX(clear, excluded.clear),
            best_score = MAX(best_score, excluded.best_score), best_gold = MAX(best_gold, excluded.best_gold),
            updated = CASE WHEN excluded.best_score > best_score THEN excluded.updated ELSE updated END",
            userId, lvId, carId, clear ? 1 : 0, score, gold, Clock());

        var ignored = r.Str("ignoreAdsType").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToHashSet();
        int adsType = new[] { 1, 3, 2 }.FirstOrDefault(t => !ignored.Contains(t.ToString()));
        int displayAds = drops.Count > 0 && adsType != 0 ? 1 : 0;
        int displayReview = clear && L(user, "review_done") == 0 ? 1 : 0;

        _db.Exec("UPDATE battles SET state = 1, drops = @p0, gold = @p1, unlock_game_lv_id = @p2, display_ads = @p3 WHERE id = @p4",
            PairText(drops), gold, unlock, displayAds, battle["id"]);
        _db.Exec("UPDATE users SET gold = gold + @p0, battle_num = battle_num + 1 WHERE id = @p1", gold, userId);
        return J("battleLogId", L(battle, "id"), "gold", gold, "score", score, "battleNum", L(user, "battle_num") + 1,
            "adsPlayNum", L(user, "ads_num"), "reviewRewardFreeGold", REVIEW_GOLD, "clearGameLv", clear ? 1 : 0,
            "displayAds", displayAds, "adsType", adsType, "viewAdsTreasureNumRate", ADS_TREASURE_RATE,
            "displayReview", displayReview, "unlockGameLvId", unlock, "canUnlockNextGameLvAds", 0, "isBoost", (int)L(battle, "is_boost"));
    }

    /// <summary>Once per ended battle that offered an ad: the extra chests (drops x (rate - 1)) and their gold.</summary>
    private object BattleViewAds(Req r)
    {
        var user = User(r);
        var battle = _db.Row("SELECT * FROM battles WHERE id = @p0 AND user_id = @p1 AND state = 1", r.Long("battleLogId"), user["id"]);
        if (battle == null) throw new Refusal("no such ended battle");
        if (L(battle, "display_ads") == 0) throw new Refusal("no ad was offered for this battle");
        if (L(battle, "ads_done") != 0) throw new Refusal("ad reward already taken");
        long mult = L(battle, "is_boost") != 0 ? 2 : 1, add = 0;
        var extra = new List<KeyValuePair<long, long>>();
        foreach (var drop in Pairs((string)battle["drops"]))
        {
            long n = drop.Value * (ADS_TREASURE_RATE - 1);
            add += n * _master.Long("SELECT gold FROM lm_treasure_chest WHERE treasure_chest_id = @p0", drop.Key) * mult;
            extra.Add(new KeyValuePair<long, long>(drop.Key, n));
        }
        _db.Exec("UPDATE battles SET ads_done = 1 WHERE id = @p0", battle["id"]);
        _db.Exec("UPDATE users SET gold = gold + @p0, ads_num = ads_num + 1 WHERE id = @p1", add, user["id"]);
        _db.Exec("UPDATE game_lv_cars SET best_gold = MAX(best_gold, @p0) WHERE user_id = @p1 AND game_lv_id = @p2 AND car_id = @p3",
            L(battle, "gold") + add, user["id"], battle["game_lv_id"], battle["car_id"]);
        return J("addGold", add, "unlockGameLvId", L(battle, "unlock_game_lv_id"), "dropObjectStr", PairText(extra));
    }

    /// <summary>The review reward, once per user; returns the gold total.</summary>
    private object ReviewReward(Req r)
    {
        var user = User(r);
        if (L(user, "review_done") != 0) throw new Refusal("review reward already taken");
        _db.Exec("UPDATE users SET gold = gold + @p0, review_done = 1 WHERE id = @p1", REVIEW_GOLD, user["id"]);
        return J("gold", L(user, "gold") + REVIEW_GOLD);
    }

    // ---------------------------------------------------------------- shop / ingots

    private long MonthSpent(long userId)
    {
        return _db.Long("SELECT SUM(price) FROM purchases WHERE user_id = @p0 AND month = @p1", userId, Month());
    }

    private string Month() { return DateTimeOffset.FromUnixTimeSeconds(Clock()).ToString("yyyy-MM"); }

    private bool CanBuy(Dictionary<string, object> user, int price)
    {
        long limit = MonthlyLimit(L(user, "age_type"));
        return limit == long.MaxValue || MonthSpent(L(user, "id")) + price <= limit;
    }

    private string LimitMessage(Dictionary<string, object> user)
    {
        long limit = MonthlyLimit(L(user, "age_type"));
        return limit == long.MaxValue ? "" : $"Monthly purchase limit {limit:N0} yen ({MonthSpent(L(user, "id")):N0} yen used)";
    }

    /// <summary>Store products (enabled within the monthly limit of the age group) and ingot-use items; keeps ageType.</summary>
    private object ShopList(Req r)
    {
        var user = User(r);
        int age = r.Int("ageType");
        if (age >= 1 && age <= 3)
        {
            _db.Exec("UPDATE users SET age_type = @p0 WHERE id = @p1", age, user["id"]);
            user = Reload(user);
        }
        var items = Shop.Select(s => (object)J("productManId", s.id, "productId", s.productId, "storeProductId", s.storeProductId,
            "ingot", s.ingot, "gold", s.gold, "price", s.price, "imgId", s.imgId, "title", s.title,
            "canPurchase", s.storeProductId == "" || CanBuy(user, s.price) ? 1 : 0)).ToList();
        return J("displayTapjoy", 1, "isBoost", Boosted(user) ? 1 : 0, "purchaseLimitMessage", LimitMessage(user), "items", items);
    }

    /// <summary>Grants the product's paid ingots once per store transaction id (a redelivered receipt changes nothing).</summary>
    private object StorePurchase(Req r)
    {
        var user = User(r);
        string productId = r.Str("productId"), storeProductId = r.Str("storeProductId");
        var item = Shop.FirstOrDefault(s => s.storeProductId != "" && s.productId == productId
            && (storeProductId == "" || s.storeProductId == storeProductId));
        if (item.productId == null) throw new Refusal("unknown product " + productId);
        string receipt = r.Str("receipt"), transaction = receipt;
        try
        {
            JsonData json = JsonMapper.ToObject(receipt);
            transaction = json["TransactionID"].ToString();
        }
        catch (Exception) { }
        if (string.IsNullOrEmpty(transaction)) throw new Refusal("empty receipt");
        int age = r.Int("ageType");
        if (age >= 1 && age <= 3) _db.Exec("UPDATE users SET age_type = @p0 WHERE id = @p1", age, user["id"]);
        var done = _db.Row("SELECT user_id FROM purchases WHERE transaction_id = @p0", transaction);
        if (done != null && L(done, "user_id") != L(user, "id")) throw new Refusal("transaction belongs to another user");
        if (done == null)
        {
            _db.Exec("INSERT INTO purchases VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", transaction, user["id"], item.id, item.ingot, item.price, Month());
            _db.Exec("UPDATE users SET ingot = ingot + @p0, purchase_num = purchase_num + 1 WHERE id = @p1", item.ingot, user["id"]);
        }
        user = Reload(user);
        string flags = string.Join("|", Shop.Where(s => s.storeProductId != "").Select(s => s.id + "," + (CanBuy(user, s.price) ? 1 : 0)));
        return J("freeIngot", L(user, "free_ingot"), "ingot", L(user, "ingot"), "purchaseNum", (int)L(user, "purchase_num"),
            "purchaseLimitMessage", LimitMessage(user), "canPurchaseFlags", flags);
    }

    private (int id, string productId, string storeProductId, long ingot, long gold, int price, int imgId, string title) IngotItem(Req r, params int[] allowed)
    {
        int useId = r.Int("ingotUseId");
        if (!allowed.Contains(useId)) throw new Refusal("bad ingotUseId " + useId);
        return Shop.First(s => s.storeProductId == "" && s.price == useId);
    }

    /// <summary>ingotUseId 1/2: ingots for gold.</summary>
    private object IngotUseGold(Req r)
    {
        var user = User(r);
        var item = IngotItem(r, 1, 2);
        SpendIngots(user, item.ingot);
        _db.Exec("UPDATE users SET gold = gold + @p0 WHERE id = @p1", item.gold, user["id"]);
        user = Reload(user);
        return J("freeIngot", L(user, "free_ingot"), "ingot", L(user, "ingot"), "gold", L(user, "gold"));
    }

    /// <summary>ingotUseId 3: ingots for a gold boost of BOOST_SECONDS (refused while one runs).</summary>
    private object IngotUseBoost(Req r)
    {
        var user = User(r);
        var item = IngotItem(r, 3);
        if (Boosted(user)) throw new Refusal("a boost is already running");
        SpendIngots(user, item.ingot);
        long end = Clock() + BOOST_SECONDS;
        _db.Exec("UPDATE users SET boost_end = @p0 WHERE id = @p1", end, user["id"]);
        user = Reload(user);
        return J("freeIngot", L(user, "free_ingot"), "ingot", L(user, "ingot"), "boostEndTime", end);
    }

    // ---------------------------------------------------------------- ranking

    /// <summary>
    /// Best scores of one level and car, highest first (earlier record wins a tie); viewType 1 = players of the same
    /// language. Pages of 20 from offset within the top 100, ranks 1..N per page; userRanking = the caller's own row.
    /// </summary>
    private object RankingList(Req r)
    {
        var user = User(r);
        bool local = r.Int("viewType") == 1;
        var rows = _db.Rows(@"SELECT g.user_id, g.best_score, u.name, u.language FROM game_lv_cars g JOIN users u ON u.id = g.user_id
            WHERE g.game_lv_id = @p0 AND g.car_id = @p1 AND g.best_score > 0 AND (@p2 = 0 OR u.language = @p3)
            ORDER BY g.best_score DESC, g.updated, g.user_id", r.Int("gameLvId"), r.Int("carId"), local ? 1 : 0, user["language"]);
        Func<Dictionary<string, object>, int, object> info = (row, rank) => J("rank", rank, "score", (int)L(row, "best_score"),
            "name", row["name"], "country", Languages[Math.Clamp((int)L(row, "language"), 0, Languages.Length - 1)]);
        int offset = Math.Max(0, r.Int("offset"));
        var page = rows.Take(100).Skip(offset).Take(20).Select((row, i) => info(row, i + 1)).ToList();
        int own = rows.FindIndex(row => L(row, "user_id") == L(user, "id"));
        object userRanking = own >= 0 ? info(rows[own], own + 1) : J("rank", 0, "score", 0, "name", "", "country", "");
        return J("userRanking", userRanking, "rankingList", page);
    }

    // ---------------------------------------------------------------- takeover / codes

    /// <summary>A new code for the caller (replacing its earlier one), valid TAKEOVER_DAYS days.</summary>
    private object TakeoverCreate(Req r)
    {
        var user = User(r);
        string code;
        do code = RandomText(12, "ABCDEFGHJKLMNPQRSTUVWXYZ23456789");
        while (_db.Long("SELECT COUNT(*) FROM takeover_codes WHERE code = @p0", code) > 0);
        long valid = Clock() + TAKEOVER_DAYS * 86400;
        _db.Exec("DELETE FROM takeover_codes WHERE user_id = @p0", user["id"]);
        _db.Exec("INSERT INTO takeover_codes VALUES (@p0, @p1, @p2)", code, user["id"], valid);
        return J("validTime", valid, "code", code);
    }

    /// <summary>status 0 + the code owner's id/key/iv (the code is used up), 1 unknown code, 2 expired code.</summary>
    private object TakeoverSubmit(Req r)
    {
        string code = r.Str("code").Trim().ToUpperInvariant();
        var row = _db.Row("SELECT * FROM takeover_codes WHERE code = @p0", code);
        if (row == null) return J("userId", 0, "key", "", "iv", "", "status", 1);
        _db.Exec("DELETE FROM takeover_codes WHERE code = @p0", code);
        if (L(row, "valid_time") < Clock()) return J("userId", 0, "key", "", "iv", "", "status", 2);
        var owner = _db.Row("SELECT * FROM users WHERE id = @p0", row["user_id"]);
        return J("userId", (int)L(owner, "id"), "key", owner["key"], "iv", owner["iv"], "status", 0);
    }

    /// <summary>Redeems a link code once per user: status 1 granted, 0 already used; an unknown code is refused.</summary>
    private object CodeExec(Req r)
    {
        var user = User(r);
        var c = Codes.FirstOrDefault(x => x.codeId == r.Int("codeId") && x.code == r.Str("code"));
        if (c.code == null) throw new Refusal("unknown code");
        if (_db.Exec("INSERT OR IGNORE INTO code_uses VALUES (@p0, @p1)", user["id"], c.codeId) == 0) return J("status", 0);
        _db.Exec("UPDATE users SET gold = gold + @p0, free_ingot = free_ingot + @p1 WHERE id = @p2", c.gold, c.freeIngot, user["id"]);
        return J("status", 1);
    }

    // ---------------------------------------------------------------- debug menu

    private object DebugAddFreeIngot(Req r)
    {
        var user = User(r);
        _db.Exec("UPDATE users SET free_ingot = MAX(0, free_ingot + @p0) WHERE id = @p1", r.Long("freeIngot"), user["id"]);
        user = Reload(user);
        return J("freeIngot", L(user, "free_ingot"), "ingot", L(user, "ingot"));
    }

    private object DebugAddGold(Req r)
    {
        var user = User(r);
        _db.Exec("UPDATE users SET gold = MAX(0, gold + @p0) WHERE id = @p1", r.Long("gold"), user["id"]);
        return J("gold", L(Reload(user), "gold"));
    }

    private object DebugBoostEnd(Req r)
    {
        var user = User(r);
        _db.Exec("UPDATE users SET boost_end = 0 WHERE id = @p0", user["id"]);
        return J("success", 1);
    }

    /// <summary>Sets a car to any level the master data has (adding the car when not owned).</summary>
    private object DebugUpdateCar(Req r)
    {
        var user = User(r);
        int carId = r.Int("carId"), lv = r.Int("carLv");
        if (_master.Long("SELECT COUNT(*) FROM lm_car_data WHERE car_id = @p0 AND lv = @p1", carId, lv) == 0)
            throw new Refusal("no such car level " + carId + "/" + lv);
        _db.Exec("INSERT INTO cars VALUES (@p0, @p1, @p2) ON CONFLICT (user_id, car_id) DO UPDATE SET lv = excluded.lv", user["id"], carId, lv);
        return J("carId", carId, "carLv", lv);
    }
}
