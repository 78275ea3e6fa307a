-- Master data of the game: one table per lm_* reader class (src/lm_*.cs), columns as the callers read them.
-- The server stand-in builds amz1504.db from this file; the client downloads it (see LocalDataBase).
-- Scales as the callers apply them: speed/rate/range/pop_x/pop_y in 1/10000, size/shake/knock_back in 1/100,
-- frames at 30 per second. cost_type 1 = gold.

CREATE TABLE lm_game_lv_data (game_lv_id INTEGER PRIMARY KEY, name TEXT, table_name TEXT, wave INTEGER,
    score_change_rate INTEGER, cost_type INTEGER, cost INTEGER);
INSERT INTO lm_game_lv_data VALUES
(1, 'Easy',   'lm_wave', 2, 10000, 1, 0),
(2, 'Normal', 'lm_wave', 2, 12000, 1, 1000),
(3, 'Hard',   'lm_wave', 2, 15000, 1, 3000);

-- car_type 0 car, 1 human, 2 elephant; gold = price of that level (lv 1 = purchase, lv n = upgrade to n).
CREATE TABLE lm_car_data (car_id INTEGER, lv INTEGER, name TEXT, info TEXT, hp INTEGER, speed INTEGER,
    capacity INTEGER, pull_range_rate INTEGER, main_weapon INTEGER, sub_weapon INTEGER, unlock_game_lv INTEGER,
    cost_type INTEGER, gold INTEGER, car_type INTEGER, PRIMARY KEY (car_id, lv));
INSERT INTO lm_car_data VALUES
(1, 1, 'Buggy', 'A light car.',     100, 250, 10, 5000, 1, 2, 1, 1,    0, 0),
(1, 2, 'Buggy', 'A light car.',     130, 275, 12, 5000, 1, 2, 1, 1,  500, 0),
(1, 3, 'Buggy', 'A light car.',     160, 300, 14, 5000, 1, 2, 1, 1, 1000, 0),
(2, 1, 'Soldier', 'A fast runner.', 120, 300, 12, 6000, 3, 4, 2, 1, 1000, 1),
(2, 2, 'Soldier', 'A fast runner.', 150, 325, 14, 6000, 3, 4, 2, 1, 1500, 1),
(2, 3, 'Soldier', 'A fast runner.', 180, 350, 16, 6000, 3, 4, 2, 1, 2000, 1),
(3, 1, 'Elephant', 'A strong beast.', 200, 200, 20, 7000, 5, 6, 3, 1, 2000, 2),
(3, 2, 'Elephant', 'A strong beast.', 250, 225, 24, 7000, 5, 6, 3, 1, 2500, 2),
(3, 3, 'Elephant', 'A strong beast.', 300, 250, 28, 7000, 5, 6, 3, 1, 3000, 2);

-- type = bullet type (1 rifle, 2 gatling, 3 rocket, 4 flame, 5 grenade); main and sub of a car differ in type and attribute.
-- reload of a sub weapon: its gauge fills in reload * 2 frames of holding the touch.
CREATE TABLE lm_weapon (weapon_id INTEGER PRIMARY KEY, lv INTEGER, name TEXT, info TEXT, type INTEGER, attribute INTEGER,
    power INTEGER, size INTEGER, bomb_image_rate INTEGER, bomb_range INTEGER, shake INTEGER, knock_back INTEGER,
    hit_num INTEGER, lock_on_type INTEGER, lock_on_num INTEGER, once_attack_num INTEGER, once_attack_delay INTEGER,
    attack_interval INTEGER, reload_attack_num INTEGER, reload INTEGER, speed INTEGER, width_shake INTEGER,
    unlock_game_lv INTEGER, cost_type INTEGER, cost INTEGER);
INSERT INTO lm_weapon VALUES
(1, 1, 'Rifle',   'Shoots straight.', 1, 1, 100, 100, 10000, 5000, 0, 0, 1, 0, 1, 1, 0, 10, 0, 0, 1000, 0, 1, 1, 0),
(2, 1, 'Rocket',  'Blows up.',        3, 2, 300, 100, 10000, 8000, 0, 0, 1, 0, 1, 1, 0, 30, 0, 30,  800, 0, 1, 1, 0),
(3, 1, 'Gatling', 'Shoots fast.',     2, 1,  60, 100, 10000, 5000, 0, 0, 1, 0, 1, 1, 0,  5, 0, 0, 1200, 0, 2, 1, 0),
(4, 1, 'Grenade', 'Blows up.',        5, 3, 250, 100, 10000, 8000, 0, 0, 1, 0, 1, 1, 0, 30, 0, 30,  700, 0, 2, 1, 0),
(5, 1, 'Rifle',   'Shoots straight.', 1, 1, 150, 100, 10000, 5000, 0, 0, 1, 0, 1, 1, 0, 10, 0, 0, 1000, 0, 3, 1, 0),
(6, 1, 'Flame',   'Burns.',           4, 2, 200, 100, 10000, 6000, 0, 0, 1, 0, 1, 1, 0, 20, 0, 30,  900, 0, 3, 1, 0);

-- Enemies: id digits read by the client: last 4 = image, 3rd = dead image (0 = enemy), 4th 0 = entry animation,
-- 6th non-zero = moves. reward_type 0 = gold of reward_num.
CREATE TABLE lm_object_status (id INTEGER PRIMARY KEY, name TEXT, info TEXT, hp INTEGER, power INTEGER,
    bomb_type INTEGER, bomb_wait INTEGER, bomb_image_rate INTEGER, bomb_range INTEGER, shake INTEGER,
    knock_back INTEGER, knock_back_impact INTEGER, speed INTEGER, reward_type INTEGER, reward_num INTEGER,
    score INTEGER, attribute_info TEXT, object_collider INTEGER);
INSERT INTO lm_object_status VALUES
(100001, 'Zombie',     '', 100, 10, 0, 0, 10000, 5000, 0, 0, 0, 100, 0, 10, 100, '', 1),
(100002, 'Big zombie', '', 200, 20, 0, 0, 10000, 5000, 0, 0, 0,  80, 0, 20, 200, '', 1),
(100003, 'Runner',     '', 100, 10, 0, 0, 10000, 5000, 0, 0, 0, 150, 0, 10, 150, '', 1);

-- kind 0 = spawns of a wave (wave_lv), kind 1 = spawns of the return run by mileage.
-- drop_info 'id,weight|...': 1-99 chests, 100-103 fever icons (gold chests), 200+lv big chest.
CREATE TABLE lm_wave (game_lv INTEGER, kind INTEGER, no INTEGER, mileage INTEGER, fever_type INTEGER, wave_lv INTEGER,
    pop_wait INTEGER, pop_rate INTEGER, pop_num INTEGER, pop_delay INTEGER, pop_x INTEGER, pop_y INTEGER,
    pop_range INTEGER, object_id INTEGER, ai INTEGER, need_kill INTEGER, drop_rate INTEGER, drop_info TEXT);
INSERT INTO lm_wave VALUES
(1, 0, 1, 0, 0, 1,  0, 10000, 3, 10,      0, 50000, 20000, 100001, 0, 1, 5000, '1,40|2,20|3,10|100,10|101,10|102,5|103,5'),
(1, 0, 2, 0, 0, 2,  0, 10000, 3, 10,      0, 50000, 20000, 100002, 0, 1, 5000, '1,40|2,20|201,10|100,10|101,10|102,5|103,5'),
(1, 1, 1, 0, 0, 0,  0, 10000, 2, 10,      0, 50000, 20000, 100001, 0, 0, 5000, '1,50|2,50'),
(1, 1, 2, 100, 0, 0, 0, 10000, 2, 10,     0, 50000, 20000, 100003, 0, 0, 5000, '1,50|2,50'),
(2, 0, 1, 0, 0, 1,  0, 10000, 4, 10,      0, 50000, 20000, 100001, 0, 1, 5000, '1,40|2,20|3,10|100,10|101,10|102,5|103,5'),
(2, 0, 2, 0, 0, 2,  0, 10000, 4, 10,      0, 50000, 20000, 100003, 0, 1, 5000, '1,40|2,20|202,10|100,10|101,10|102,5|103,5'),
(2, 1, 1, 0, 0, 0,  0, 10000, 2, 10,      0, 50000, 20000, 100003, 0, 0, 5000, '1,50|2,50'),
(3, 0, 1, 0, 0, 1,  0, 10000, 5, 10,      0, 50000, 20000, 100002, 0, 1, 5000, '1,40|2,20|3,10|100,10|101,10|102,5|103,5'),
(3, 0, 2, 0, 0, 2,  0, 10000, 5, 10,      0, 50000, 20000, 100003, 0, 1, 5000, '1,40|2,20|203,10|100,10|101,10|102,5|103,5'),
(3, 1, 1, 0, 0, 0,  0, 10000, 3, 10,      0, 50000, 20000, 100002, 0, 0, 5000, '1,50|2,50');

CREATE TABLE lm_fever (no INTEGER, mileage INTEGER, fever_type INTEGER, wave_lv INTEGER, pop_wait INTEGER,
    pop_rate INTEGER, pop_num INTEGER, pop_delay INTEGER, pop_x INTEGER, pop_y INTEGER, pop_range INTEGER,
    object_id INTEGER, ai INTEGER, need_kill INTEGER, drop_rate INTEGER, drop_info TEXT);
INSERT INTO lm_fever VALUES
(1, 0, 1, 0, 0, 10000, 5, 5, 0, 50000, 20000, 100003, 0, 1, 10000, '1,50|2,30|3,20'),
(1, 0, 2, 0, 0, 10000, 5, 5, 0, 50000, 20000, 100001, 0, 1, 10000, '1,50|2,30|3,20');

-- panel_info 'weapon,param_type,up_rate,weight|...' (weapon 0 main, 1 sub, 2 car; only the pairs with a
-- choice_<weapon><param_type> image: 00, 02, 10, 14, 25).
CREATE TABLE lm_wave_turning_point (game_lv INTEGER, wave_lv INTEGER, panel_info TEXT, PRIMARY KEY (game_lv, wave_lv));
INSERT INTO lm_wave_turning_point VALUES
(1, 1, '0,0,12000,10|0,2,12000,10|1,0,12000,10|1,4,12000,10|2,5,12000,10'),
(2, 1, '0,0,12000,10|0,2,12000,10|1,0,12000,10|1,4,12000,10|2,5,12000,10'),
(3, 1, '0,0,12000,10|0,2,12000,10|1,0,12000,10|1,4,12000,10|2,5,12000,10');

-- 1-99 normal chests, 201-299 big chest of level (id - 200). The gold chests 100-103 are fever icons, not
-- clear-bonus chests (ClearBonus loads sprites only for drop_1..5 and drop_20<lv>).
CREATE TABLE lm_treasure_chest (treasure_chest_id INTEGER PRIMARY KEY, gold INTEGER, weight INTEGER);
INSERT INTO lm_treasure_chest VALUES
(1, 10, 10), (2, 50, 5), (3, 100, 1),
(201, 300, 1), (202, 500, 1), (203, 800, 1);

-- Frame layout of the enemy image sheets load_image/object/<image_id 5 digits>_0/_1/_2 (ObjectImageSliceManage):
-- frame width/height in px, pivot 0..1, frames per image (entry, loop, explode), collider and pivot shift in world units.
CREATE TABLE lm_object_image_slice (image_id INTEGER PRIMARY KEY, width INTEGER, height INTEGER, pivot_x REAL, pivot_y REAL,
    anim_wait_0 INTEGER, anim_wait_1 INTEGER, anim_wait_2 INTEGER, coll_radius REAL, coll_offset_x REAL, coll_offset_y REAL,
    pivot_move_x REAL, pivot_move_y REAL);
INSERT INTO lm_object_image_slice VALUES
(1, 64, 64, 0.5, 0.5, 4, 4, 4, 0.5, 0, 0, 0, 0),
(2, 64, 64, 0.5, 0.5, 4, 4, 4, 0.5, 0, 0, 0, 0),
(3, 64, 64, 0.5, 0.5, 4, 4, 4, 0.5, 0, 0, 0, 0);

CREATE TABLE lm_preloading (save_name TEXT PRIMARY KEY, file_path TEXT);
INSERT INTO lm_preloading VALUES ('bg_1', 'load_image/bg/bg001');

CREATE TABLE lm_text (name TEXT PRIMARY KEY, text TEXT);
INSERT INTO lm_text (name, text) VALUES
('BACKUP_BUTTON_ALERT_OK', 'OK'),
('BACKUP_BUTTON_COPY', 'Copy'),
('BACKUP_BUTTON_CREATE_CODE', 'Create code'),
('BACKUP_BUTTON_INPUT_CODE', 'Enter code'),
('BACKUP_BUTTON_INPUT_OK', 'OK'),
('BACKUP_LABAL_ACTIVE_TIME', 'Valid until'),
('BACKUP_LABEL_BACKUP', 'Backup'),
('BACKUP_LABEL_CREATE_CODE', 'Create a takeover code'),
('BACKUP_LABEL_CREATE_MESSAGE', 'Use this code on your new device.'),
('BACKUP_LABEL_INPUT_CODE', 'Enter a takeover code'),
('BACKUP_LABEL_INPUT_EMPTY_MESSAGE', 'Please enter a code.'),
('BACKUP_LABEL_INPUT_MESSAGE', 'Enter the code from your old device.'),
('BACKUP_LABEL_INPUT_NOT_EXIST_MESSAGE', 'This code does not exist.'),
('BACKUP_LABEL_INPUT_OK_MESSAGE', 'Your data was taken over.'),
('BACKUP_LABEL_INPUT_VALID_TIME_MESSAGE', 'This code has expired.'),
('BATTLE_CAPACITY_OVER', 'Capacity over'),
('BATTLE_CAPACITY_OVER_SPEED_DOWN', 'Speed down'),
('BATTLE_PANEL_DOWN', ' down'),
('BATTLE_PANEL_REPAIR', ' repair'),
('BATTLE_PANEL_UP', ' up'),
('CLEAR_BONUS_BUTTON_ADS_DO_NOT_LOOK', 'No thanks'),
('CLEAR_BONUS_BUTTON_ADS_LOOK', 'Watch'),
('CLEAR_BONUS_BUTTON_NEXT', 'Next'),
('CLEAR_BONUS_LABEL_ADS', 'Watch a video to get #AFTER_NUM# chests instead of #BEFORE_NUM#?'),
('CLEAR_BONUS_LABEL_ADS_RECTANGLE', 'Get #AFTER_NUM# chests instead of #BEFORE_NUM#?'),
('CLEAR_BONUS_LABEL_GOLD', 'Gold'),
('CLEAR_BONUS_LABEL_TAP_TREASURE', 'Tap the chests!'),
('CLEAR_BONUS_LABEL_UNLOCK_GAME_LV', '＠A new level is unlocked!'),
('CONTACT_BUTTON_DEFECT', 'Report a bug'),
('CONTACT_BUTTON_OTHERS', 'Others'),
('CONTACT_BUTTON_REQUEST', 'Request'),
('CONTACT_BUTTON_SHOP_USE', 'Shop'),
('CONTACT_LABEL_CONTACT', 'Contact'),
('GARAGE_BUTTON_BUY', 'Buy'),
('GARAGE_BUTTON_BUY_CONFIRM_CANCEL', 'Cancel'),
('GARAGE_BUTTON_BUY_CONFIRM_OK', 'OK'),
('GARAGE_BUTTON_LEVELMAX', 'Max'),
('GARAGE_BUTTON_RIDE', 'Ride'),
('GARAGE_BUTTON_UPGRADE', 'Upgrade'),
('GARAGE_LABEL_BUY_CONFIRM_MESSAGE', 'Buy this car?'),
('GARAGE_LABEL_CAR_PARAM_DEFENCE', 'Defence'),
('GARAGE_LABEL_CAR_PARAM_LV', 'Lv'),
('GARAGE_LABEL_CAR_PARAM_MAXLOAD', 'Max load'),
('GARAGE_LABEL_CAR_PARAM_SPEED', 'Speed'),
('GARAGE_LABEL_GAME_LEVEL_LOCK_BUY_MESSAGE', 'Clear more levels to buy this car.'),
('GARAGE_LABEL_GARAGE', 'Garage'),
('GARAGE_LABEL_WEAPON_MAIN', 'Main weapon'),
('GARAGE_LABEL_WEAPON_PARAM_ATTACK', 'Attack'),
('GARAGE_LABEL_WEAPON_PARAM_DISTANCE', 'Distance'),
('GARAGE_LABEL_WEAPON_PARAM_INTERVAL', 'Interval'),
('GARAGE_LABEL_WEAPON_PARAM_LOCKON_NUM', 'Lock-on'),
('GARAGE_LABEL_WEAPON_PARAM_RELOAD', 'Reload'),
('GARAGE_LABEL_WEAPON_PARAM_TIME', 'Time'),
('GARAGE_LABEL_WEAPON_PARAM_UNIT', 's'),
('GARAGE_LABEL_WEAPON_SUB', 'Sub weapon'),
('GoldCountName', 'Gold'),
('HAVE_INGOT_LABEL_FREE', 'Free'),
('HAVE_INGOT_LABEL_PAY', 'Paid'),
('HAVE_INGOT_LABEL_USE_DESCRIPTION', 'Free ingots are used first.'),
('MAIN_BUTTON_GARAGE', 'Garage'),
('MAIN_BUTTON_PLAY', 'Play'),
('MAIN_BUTTON_SHOP', 'Shop'),
('MAIN_LABEL_CAN_BUY_NEW_CAR', 'A new car can be bought!'),
('MAIN_LABEL_CLEARED', 'Cleared'),
('MAIN_LABEL_GOLD', 'Gold'),
('MAIN_LABEL_GOLD_UNIT', 'G'),
('MAIN_LABEL_SCORE', 'Score'),
('MAIN_LABEL_UNLOCK_CONDITIONS_TEXT', 'Earn #BEST_GOLD# in #GAME_LV#'),
('MAIN_LABEL_UNLOCK_TEXT', 'New level unlocked!'),
('Next', 'Next'),
('PLAYERNAME_BUTTON_CAN_NOT_USE_OK', 'OK'),
('PLAYERNAME_LABEL_CAN_NOT_USE', 'This name cannot be used.'),
('PLAYERNAME_LABEL_INPUT_LIMIT', 'Up to 24 characters'),
('PLAYERNAME_LABEL_INPUT_MESSAGE', 'Enter your name.'),
('PLAYERNAME_LABEL_PLAYERNAME', 'Player name'),
('RANKING_LABEL_SCORE_RANKING', 'Score ranking'),
('RANKING_LABEL_SCORE_UNIT', 'pt'),
('RANKING_LABEL_WORLD_RANKING', 'World ranking'),
('RESUME_DATA_DELETE', 'Delete'),
('RESUME_DATA_MESSAGE', 'Resume the last battle?'),
('RESUME_DATA_START', 'Resume'),
('REVIEW_BUTTON_ENJOYING_NO', 'No'),
('REVIEW_BUTTON_ENJOYING_YES', 'Yes'),
('REVIEW_BUTTON_GOLD_OK', 'OK'),
('REVIEW_BUTTON_REVIEW_NO', 'Later'),
('REVIEW_BUTTON_REVIEW_YES', 'Review'),
('REVIEW_BUTTON_SUPPORT_NO', 'No'),
('REVIEW_BUTTON_SUPPORT_YES', 'Yes'),
('REVIEW_LABEL_ENJOYING_MESSAGE', 'Are you enjoying the game?'),
('REVIEW_LABEL_GOLD', 'Gold'),
('REVIEW_LABEL_GOLD_MESSAGE', 'Thank you! Here is some gold.'),
('REVIEW_LABEL_REVIEW_MESSAGE', 'Would you write a review?'),
('REVIEW_LABEL_SUPPORT_MESSAGE', 'Would you tell us what to improve?'),
('ResultGold', 'Gold'),
('ResultScore', 'Score'),
('ResultTitle', 'Result'),
('SCENE_BUTTON_GOLD_SHORTAGE_CANCEL', 'Cancel'),
('SCENE_BUTTON_GOLD_SHORTAGE_OK', 'Shop'),
('SCENE_LABEL_GOLD_SHORTAGE_MESSAGE', 'Not enough gold.'),
('SHOP_BUTTON_AGE_CONFIRM_CLOSE', 'Close'),
('SHOP_BUTTON_AGE_TYPE_1', 'Under 16'),
('SHOP_BUTTON_AGE_TYPE_2', '16 to 19'),
('SHOP_BUTTON_AGE_TYPE_3', '20 or over'),
('SHOP_BUTTON_FREE_GOLD_GET', 'Get'),
('SHOP_BUTTON_FREE_GOLD_WATCH', 'Watch'),
('SHOP_BUTTON_GOLD_LIMIT_OVER_OK', 'OK'),
('SHOP_BUTTON_SHIKINKESSAIHOU', 'Payment terms'),
('SHOP_BUTTON_TOKUTEISYOUTORIHIKIHOU', 'Legal notice'),
('SHOP_BUTTON_USE_INGOT_BUY_BOOST_CANCEL', 'Cancel'),
('SHOP_BUTTON_USE_INGOT_BUY_BOOST_OK', 'OK'),
('SHOP_BUTTON_USE_INGOT_BUY_GOLD_CANCEL', 'Cancel'),
('SHOP_BUTTON_USE_INGOT_BUY_GOLD_OK', 'OK'),
('SHOP_LABEL_AGE_CONFIRM', 'Age check'),
('SHOP_LABEL_AGE_CONFIRM_MESSAGE', 'Please choose your age.'),
('SHOP_LABEL_AGE_TYPE_1', 'Up to 5,000 a month'),
('SHOP_LABEL_AGE_TYPE_2', 'Up to 10,000 a month'),
('SHOP_LABEL_AGE_TYPE_3', 'No limit'),
('SHOP_LABEL_GOLD_LIMIT_OVER', 'Gold limit reached.'),
('SHOP_LABEL_SHOP', 'Shop'),
('SHOP_LABEL_USE_INGOT_BUY_BOOST', 'Buy a boost with ingots?'),
('SHOP_LABEL_USE_INGOT_BUY_GOLD', 'Buy gold with ingots?'),
('SIDEMENU_LABEL_BACKUP', 'Backup'),
('SIDEMENU_LABEL_CONTACT', 'Contact'),
('SIDEMENU_LABEL_HAVE_GOLD', 'Gold'),
('SIDEMENU_LABEL_HAVE_INGOT', 'Ingots'),
('SIDEMENU_LABEL_NEWS', 'News'),
('SIDEMENU_LABEL_PLAYERNAME', 'Player name'),
('SIDEMENU_LABEL_RANKING', 'Ranking'),
('SIDEMENU_LABEL_SHOP', 'Shop'),
('ScoreCountName', 'Score'),
('TIPS_INFO_LABEL_MAIN_1', 'Drag to aim and shoot.'),
('TIPS_INFO_LABEL_MAIN_2', 'Hold to charge the sub weapon.'),
('TIPS_INFO_LABEL_MAIN_3', 'Pick up drops to earn chests.'),
('TIPS_INFO_LABEL_MAIN_4', 'Choose a panel at turning points.'),
('TIPS_INFO_LABEL_MAIN_5', 'Return home to clear the level.'),
('TIPS_INFO_LABEL_SUB_1', 'Tip 1'),
('TIPS_INFO_LABEL_SUB_2', 'Tip 2'),
('TIPS_INFO_LABEL_SUB_3', 'Tip 3'),
('TIPS_INFO_LABEL_SUB_4', 'Tip 4'),
('TIPS_INFO_LABEL_SUB_5', 'Tip 5'),
('TIPS_TITLE_LABEL_MAIN', 'How to play'),
('TIPS_TITLE_LABEL_SUB', 'Tips'),
('TurningPointCategory0', 'Main weapon'),
('TurningPointCategory1', 'Sub weapon'),
('TurningPointCategory2', 'Car'),
('TurningPointReturn', 'Return'),
('TurningPointType0', 'Power'),
('TurningPointType1', 'Range'),
('TurningPointType2', 'Interval'),
('TurningPointType3', 'Reload'),
('TurningPointType4', 'Blast range'),
('TurningPointType5', 'HP'),
('USER_POLICY', 'Terms of use'),
('WaveLv', 'Wave');
