-- Stand-in for the portal: the social-network site (another program) whose MySQL tables the
-- API's stored procedures read. Only the tables and columns that those procedures use, with a
-- few seeded users, two groups and one friendship. Passwords are SHA-256 of password + salt.
-- The profile icons under the site url are served from icons/ by the project's nginx (run.sh).

CREATE TABLE elgg_site (
    url VARCHAR(255) NOT NULL
);

CREATE TABLE elgg_users (
    guid INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(255),
    username VARCHAR(128) NOT NULL UNIQUE,
    email VARCHAR(255),
    password_hash CHAR(64) NOT NULL,
    salt CHAR(8) NOT NULL,
    time_created INT NOT NULL,
    last_action INT NOT NULL DEFAULT 0
);

-- One row per user and profile field (briefdescription, description, location, ...).
CREATE TABLE elgg_profile (
    guid INT NOT NULL,
    name VARCHAR(32) NOT NULL,
    value TEXT,
    access_id VARCHAR(16),
    PRIMARY KEY (guid, name)
);

CREATE TABLE elgg_groups (
    guid INT PRIMARY KEY,
    name VARCHAR(255)
);

CREATE TABLE elgg_group_members (
    group_guid INT NOT NULL,
    user_guid INT NOT NULL,
    PRIMARY KEY (group_guid, user_guid)
);

-- user_guid has friend_guid as a friend.
CREATE TABLE elgg_friends (
    user_guid INT NOT NULL,
    friend_guid INT NOT NULL,
    PRIMARY KEY (user_guid, friend_guid)
);

INSERT INTO elgg_site (url) VALUES ('http://127.0.0.1:8080/');

INSERT INTO elgg_users (guid, name, username, email, password_hash, salt, time_created, last_action) VALUES
    (1, 'Alice Adams', 'alice', 'alice@example.org', SHA2(CONCAT('alicepass', 'a1b2c3d4'), 256), 'a1b2c3d4', 1560000000, UNIX_TIMESTAMP()),
    (2, 'Bob Brown', 'bob', 'bob@example.org', SHA2(CONCAT('bobpass', 'e5f6a7b8'), 256), 'e5f6a7b8', 1560000100, 1560000200),
    (3, 'Carol Clark', 'carol', 'carol@example.org', SHA2(CONCAT('carolpass', 'c9d0e1f2'), 256), 'c9d0e1f2', 1560000300, 1560000400),
    (4, 'Dave Davis', 'dave', 'dave@example.org', SHA2(CONCAT('davepass', 'f3a4b5c6'), 256), 'f3a4b5c6', 1560000500, 1560000600);

INSERT INTO elgg_profile (guid, name, value, access_id) VALUES
    (1, 'briefdescription', 'Likes puzzles', '2'),
    (1, 'location', 'Lisbon', '1'),
    (2, 'skills', 'chess', '2');

INSERT INTO elgg_groups (guid, name) VALUES (101, 'Chess club'), (102, 'Runners');
INSERT INTO elgg_group_members (group_guid, user_guid) VALUES (101, 1), (101, 2), (102, 3);
INSERT INTO elgg_friends (user_guid, friend_guid) VALUES (1, 2);
