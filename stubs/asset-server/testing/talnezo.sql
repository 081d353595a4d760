-- Stand-in for the TALNEZO math table that the asset host serves (testing/talnezo.sqlite, named by
-- GFGversion.json): the 19 tables that TALNEZOMathTable.readMathTable reads, with the columns that the
-- SD*.setData methods read and a few rows each. The build turns this text into talnezo.sqlite.
-- Kinds are numbers (TALNEZOType.cs): building type 0 storage, 1 product, 2 arm factory, 3 defense,
-- 4 obstacle; currency 0 coin, 1 cube, 2 gem; damage 0 single, 1 splash; move/target 0 ground, 1 air, 2 both.
-- Level rows run from lv 1 to the parent's max_lv.

CREATE TABLE building_common (id INTEGER PRIMARY KEY, name TEXT, type INTEGER, size_x INTEGER, size_y INTEGER, max_lv INTEGER, can_pass_through INTEGER, can_be_targeted INTEGER, build_cost_type INTEGER, is_hidden INTEGER);
INSERT INTO building_common VALUES
(1, 'Vault', 0, 3, 3, 2, 0, 1, 0, 0),
(2, 'Cube mine', 1, 3, 3, 2, 0, 1, 0, 0),
(3, 'Barracks', 2, 4, 4, 2, 0, 1, 1, 0),
(4, 'Cannon', 3, 2, 2, 2, 0, 1, 0, 0),
(5, 'Rock', 4, 2, 1, 1, 1, 0, 1, 0);

CREATE TABLE building_defense (id INTEGER PRIMARY KEY, att_range_min REAL, att_range_max REAL, att_speed REAL, damage_type INTEGER, damage_radius REAL, delay_time REAL, target INTEGER, refill_cost_type INTEGER);
INSERT INTO building_defense VALUES (4, 0, 9, 0.8, 0, 0, 0.2, 0, 0);

CREATE TABLE building_obstacle (id INTEGER PRIMARY KEY, remove_cube INTEGER, remove_time INTEGER, spawn_rate REAL);
INSERT INTO building_obstacle VALUES (5, 100, 10, 0.05);

CREATE TABLE building_storage_lv (id INTEGER, lv INTEGER, town_lv INTEGER, hp INTEGER, build_cost INTEGER, build_time INTEGER, model TEXT, texture TEXT, boost_cost INTEGER, capacity TEXT);
INSERT INTO building_storage_lv VALUES
(1, 1, 1, 400, 100, 60, 'vault_1', 'vault_1', 5, '{"coin":1000,"cube":500}'),
(1, 2, 2, 600, 800, 600, 'vault_2', 'vault_2', 10, '{"coin":3000,"cube":1500}');

CREATE TABLE building_product_lv (id INTEGER, lv INTEGER, town_lv INTEGER, hp INTEGER, build_cost INTEGER, build_time INTEGER, model TEXT, texture TEXT, boost_cost INTEGER, product_rate REAL, product_limit INTEGER, product_type INTEGER);
INSERT INTO building_product_lv VALUES
(2, 1, 1, 300, 150, 60, 'mine_1', 'mine_1', 5, 0.5, 500, 1),
(2, 2, 2, 450, 900, 600, 'mine_2', 'mine_2', 10, 1.0, 1200, 1);

CREATE TABLE building_arm_factory_lv (id INTEGER, lv INTEGER, town_lv INTEGER, hp INTEGER, build_cost INTEGER, build_time INTEGER, model TEXT, texture TEXT, boost_cost INTEGER, queue_limit INTEGER);
INSERT INTO building_arm_factory_lv VALUES
(3, 1, 1, 500, 200, 120, 'barracks_1', 'barracks_1', 5, 20),
(3, 2, 3, 700, 1000, 900, 'barracks_2', 'barracks_2', 10, 30);

CREATE TABLE building_defense_lv (id INTEGER, lv INTEGER, town_lv INTEGER, hp INTEGER, build_cost INTEGER, build_time INTEGER, model TEXT, texture TEXT, boost_cost INTEGER, damage INTEGER, capacity INTEGER, refill_cost INTEGER);
INSERT INTO building_defense_lv VALUES
(4, 1, 1, 420, 250, 120, 'cannon_1', 'cannon_1', 5, 8, 40, 20),
(4, 2, 2, 500, 1000, 900, 'cannon_2', 'cannon_2', 10, 11, 60, 30);

CREATE TABLE army (id INTEGER PRIMARY KEY, name TEXT, factory_lv INTEGER, max_lv INTEGER, space INTEGER, training_time INTEGER, move_type INTEGER, att_range_min REAL, att_range_max REAL, att_speed REAL, damage_type INTEGER, damage_radius REAL, target INTEGER, move_speed REAL, prefer_target INTEGER, killer_ratio REAL);
INSERT INTO army VALUES
(1, 'Bat', 1, 2, 1, 20, 1, 0, 1, 0, 1, 2, 0, 12, 0, 1),
(2, 'Fighter', 1, 2, 2, 30, 0, 0, 2, 1.5, 0, 0, 0, 4, 0, 1),
(3, 'Thrower', 2, 2, 2, 40, 0, 0, 25, 2, 0, 0, 2, 3, 0, 1);

CREATE TABLE army_lv (id INTEGER, lv INTEGER, hp INTEGER, damage INTEGER, lab_lv INTEGER, upgrade_cube INTEGER, upgrade_time INTEGER, training_cube INTEGER);
INSERT INTO army_lv VALUES
(1, 1, 20, 15, 1, 0, 0, 25), (1, 2, 26, 18, 2, 5000, 3600, 30),
(2, 1, 60, 10, 1, 0, 0, 50), (2, 2, 75, 12, 2, 8000, 3600, 60),
(3, 1, 40, 5, 1, 0, 0, 60), (3, 2, 50, 6, 2, 9000, 7200, 70);

CREATE TABLE sphere (id INTEGER PRIMARY KEY, name TEXT, s_factory_lv INTEGER, max_lv INTEGER, radius REAL, build_time INTEGER, duration INTEGER);
INSERT INTO sphere VALUES (1, 'Haste', 1, 2, 4, 600, 10);

CREATE TABLE sphere_lv (id INTEGER, lv INTEGER, build_cube INTEGER, damage INTEGER, lab_lv INTEGER, upgrade_cube INTEGER, upgrade_time INTEGER, duration INTEGER, move_speed_buff REAL, att_speed_buff REAL, strike_count INTEGER);
INSERT INTO sphere_lv VALUES
(1, 1, 200, 0, 1, 0, 0, 10, 0.2, 0.2, 0),
(1, 2, 300, 0, 2, 10000, 7200, 12, 0.3, 0.3, 0);

CREATE TABLE building_max_count (id INTEGER PRIMARY KEY, lv1 INTEGER, lv2 INTEGER, lv3 INTEGER, lv4 INTEGER, lv5 INTEGER, lv6 INTEGER, lv7 INTEGER, lv8 INTEGER);
INSERT INTO building_max_count VALUES
(1, 1, 1, 2, 2, 2, 3, 3, 3),
(4, 1, 2, 2, 3, 3, 4, 4, 5);

CREATE TABLE castle_keep (lv INTEGER PRIMARY KEY, main_hp INTEGER, sub_hp INTEGER, sub_count INTEGER, def_lv INTEGER, wave_pool TEXT, bomb_damage INTEGER, bomb_capacity INTEGER, bomb_refill_cost INTEGER, bomb_hp INTEGER, bomb_speed REAL);
INSERT INTO castle_keep VALUES
(1, 100, 50, 2, 1, '1,2', 15, 3, 100, 20, 14),
(2, 150, 80, 3, 2, '2,3', 20, 4, 150, 26, 14);

CREATE TABLE castle_keep_wave (id INTEGER PRIMARY KEY, wave_time INTEGER, wave1_count INTEGER, wave2_count INTEGER, wave3_count INTEGER, wave4_count INTEGER, wave5_count INTEGER, wave6_count INTEGER, wave1_army INTEGER, wave2_army INTEGER, wave3_army INTEGER, wave4_army INTEGER, wave5_army INTEGER, wave6_army INTEGER);
INSERT INTO castle_keep_wave VALUES
(1, 120, 3, 3, 4, 0, 0, 0, 1, 2, 3, 0, 0, 0),
(2, 120, 4, 4, 5, 5, 0, 0, 2, 1, 3, 2, 0, 0),
(3, 150, 5, 5, 5, 6, 6, 6, 3, 2, 1, 3, 2, 1);

CREATE TABLE raiding_cost (town_lv INTEGER PRIMARY KEY, cost INTEGER);
INSERT INTO raiding_cost VALUES (1, 50), (2, 100), (3, 200);

CREATE TABLE shield_shop (id INTEGER PRIMARY KEY, time INTEGER, gem INTEGER);
INSERT INTO shield_shop VALUES (1, 86400, 100), (2, 172800, 150), (3, 604800, 250);

CREATE TABLE kidnap_rate (lv_diff INTEGER PRIMARY KEY, rate REAL);
INSERT INTO kidnap_rate VALUES (-1, 0.05), (0, 0.1), (1, 0.15);

CREATE TABLE loot_global_ratio (lv_diff INTEGER PRIMARY KEY, rate REAL);
INSERT INTO loot_global_ratio VALUES (-1, 0.9), (0, 1.0), (1, 1.1);

CREATE TABLE loot_ratio (town_lv INTEGER PRIMARY KEY, bank_ratio REAL, bank_max INTEGER, market_ratio REAL, market_max INTEGER, guild_ratio REAL, guild_max INTEGER);
INSERT INTO loot_ratio VALUES (1, 0.2, 5000, 0.5, 2000, 0.1, 1000), (2, 0.2, 10000, 0.5, 4000, 0.1, 2000);
