-- The API's own tables and stored procedures. The procedures are called with the
-- APIHelper.DBName prefix (Web.config) and also read the portal's tables (elgg_*).
-- Passwords are kept as SHA-256 of password + salt.

CREATE TABLE my_gameprovider (
    id INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(255),
    email VARCHAR(255),
    username VARCHAR(128) NOT NULL UNIQUE,
    password_hash CHAR(64) NOT NULL,
    salt CHAR(8) NOT NULL
);

-- Portal users registered as players; the player id is the portal user's guid.
CREATE TABLE my_gameplayer (
    elgg_guid INT PRIMARY KEY,
    active TINYINT(1) NOT NULL DEFAULT 1,
    photo VARCHAR(255),
    game_tag VARCHAR(255)
);

-- user_type: 0 player (a portal guid), 1 provider (my_gameprovider.id), as UserType.
CREATE TABLE my_authtoken (
    token CHAR(64) PRIMARY KEY,
    user_id INT NOT NULL,
    user_type INT NOT NULL,
    expires DATETIME NOT NULL
);

CREATE TABLE my_game (
    id INT AUTO_INCREMENT PRIMARY KEY,
    provider_id INT NOT NULL,
    name VARCHAR(255),
    description TEXT,
    url VARCHAR(1024)
);

CREATE TABLE my_gameinstance (
    guid CHAR(36) PRIMARY KEY,
    game_id INT NOT NULL,
    player_id INT,
    parameters TEXT
);

CREATE TABLE my_gamemetrics (
    id INT AUTO_INCREMENT PRIMARY KEY,
    game_id INT NOT NULL,
    elgg_guid INT NOT NULL,
    metrics TEXT
);

CREATE TABLE my_interestedgame (
    elgg_guid INT NOT NULL,
    game_id INT NOT NULL,
    PRIMARY KEY (elgg_guid, game_id)
);

CREATE TABLE my_profilecontacts (
    id INT AUTO_INCREMENT PRIMARY KEY,
    elgg_guid INT,
    profile_id INT,
    relationship_id INT,
    contact_groups VARCHAR(255),
    contact_name VARCHAR(255),
    address VARCHAR(255),
    phone1 VARCHAR(64),
    phone2 VARCHAR(64),
    skype1 VARCHAR(64),
    skype2 VARCHAR(64),
    mobile1 VARCHAR(64),
    mobile2 VARCHAR(64),
    email1 VARCHAR(255),
    email2 VARCHAR(255),
    other1 VARCHAR(255),
    other2 VARCHAR(255)
);

-- One row per portal user with its profile fields and their access ids, NULL where unset.
CREATE VIEW my_userprofile AS
SELECT u.guid AS UserID, u.name, u.username AS userName, u.email, u.time_created,
    MAX(CASE WHEN p.name = 'briefdescription' THEN p.value END) AS briefdescription,
    MAX(CASE WHEN p.name = 'briefdescription' THEN p.access_id END) AS briefdescription_accessid,
    MAX(CASE WHEN p.name = 'description' THEN p.value END) AS description,
    MAX(CASE WHEN p.name = 'description' THEN p.access_id END) AS description_accessid,
    MAX(CASE WHEN p.name = 'location' THEN p.value END) AS location,
    MAX(CASE WHEN p.name = 'location' THEN p.access_id END) AS location_accessid,
    MAX(CASE WHEN p.name = 'interests' THEN p.value END) AS interests,
    MAX(CASE WHEN p.name = 'interests' THEN p.access_id END) AS interests_accessid,
    MAX(CASE WHEN p.name = 'skills' THEN p.value END) AS skills,
    MAX(CASE WHEN p.name = 'skills' THEN p.access_id END) AS skills_accessid,
    MAX(CASE WHEN p.name = 'contactemail' THEN p.value END) AS contactemail,
    MAX(CASE WHEN p.name = 'contactemail' THEN p.access_id END) AS contactemail_accessid,
    MAX(CASE WHEN p.name = 'phone' THEN p.value END) AS phone,
    MAX(CASE WHEN p.name = 'phone' THEN p.access_id END) AS phone_accessid,
    MAX(CASE WHEN p.name = 'mobile' THEN p.value END) AS mobile,
    MAX(CASE WHEN p.name = 'mobile' THEN p.access_id END) AS mobile_accessid,
    MAX(CASE WHEN p.name = 'website' THEN p.value END) AS website,
    MAX(CASE WHEN p.name = 'website' THEN p.access_id END) AS website_accessid,
    MAX(CASE WHEN p.name = 'twitter' THEN p.value END) AS twitter,
    MAX(CASE WHEN p.name = 'twitter' THEN p.access_id END) AS twitter_accessid
FROM elgg_users u
LEFT JOIN elgg_profile p ON p.guid = u.guid
GROUP BY u.guid, u.name, u.username, u.email, u.time_created;

DELIMITER //

-- Text of the element at pPath in the xml that AddPlayer builds, its entities decoded.
CREATE FUNCTION my_xmlText(pXml TEXT, pPath VARCHAR(64)) RETURNS TEXT DETERMINISTIC
RETURN REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(ExtractValue(pXml, pPath),
    '&lt;', '<'), '&gt;', '>'), '&quot;', '"'), '&apos;', ''''), '&amp;', '&') //

-- Signs a provider (pUserType 1) or a player (0) in and stores a token living pTicks seconds.
CREATE PROCEDURE Auth_Validation(pUserName VARCHAR(128), pPassword VARCHAR(255), pTicks INT, pUserType INT)
BEGIN
    DECLARE vUserId INT;
    DECLARE vName VARCHAR(255);
    DECLARE vToken CHAR(64);
    IF pUserType = 1 THEN
        SELECT id, name INTO vUserId, vName FROM my_gameprovider
        WHERE username = pUserName AND password_hash = SHA2(CONCAT(pPassword, salt), 256);
    ELSE
        SELECT u.guid, u.name INTO vUserId, vName FROM elgg_users u
        JOIN my_gameplayer g ON g.elgg_guid = u.guid
        WHERE u.username = pUserName AND u.password_hash = SHA2(CONCAT(pPassword, u.salt), 256);
    END IF;
    IF vUserId IS NOT NULL THEN
        SET vToken = SHA2(CONCAT(UUID(), RAND()), 256);
        INSERT INTO my_authtoken (token, user_id, user_type, expires)
        VALUES (vToken, vUserId, pUserType, NOW() + INTERVAL pTicks SECOND);
        SELECT vUserId AS UserId, vToken AS Tocken, pTicks AS Ticks, pUserName AS UserName, vName AS Name;
    END IF;
END //

-- The token's owner while the token lives; no row after it.
CREATE PROCEDURE Auth_Token(pToken VARCHAR(64))
BEGIN
    SELECT t.user_id AS UserId, t.token AS Tocken, TIMESTAMPDIFF(SECOND, NOW(), t.expires) AS RemTicks,
        COALESCE(p.username, u.username) AS UserName, COALESCE(p.name, u.name) AS Name
    FROM my_authtoken t
    LEFT JOIN my_gameprovider p ON t.user_type = 1 AND p.id = t.user_id
    LEFT JOIN elgg_users u ON t.user_type = 0 AND u.guid = t.user_id
    WHERE t.token = pToken AND t.expires > NOW();
END //

CREATE PROCEDURE Provider_Registration(pName VARCHAR(255), pEmail_address VARCHAR(255), pUsername VARCHAR(128), pPassword VARCHAR(255))
BEGIN
    DECLARE vSalt CHAR(8) DEFAULT LEFT(SHA2(CONCAT(UUID(), RAND()), 256), 8);
    IF EXISTS (SELECT 1 FROM my_gameprovider WHERE username = pUsername) THEN
        SELECT -100 AS UserId;
    ELSE
        INSERT INTO my_gameprovider (name, email, username, password_hash, salt)
        VALUES (pName, pEmail_address, pUsername, SHA2(CONCAT(pPassword, vSalt), 256), vSalt);
        SELECT LAST_INSERT_ID() AS UserId;
    END IF;
END //

-- Creates a portal user with the pLoopTime Profile elements of xml and registers it as a player.
CREATE PROCEDURE User_Registration(pDisplay_name VARCHAR(255), pLoopTime INT, pEmail_address VARCHAR(255),
    pUsername VARCHAR(128), pPassword VARCHAR(255), pActive TINYINT(1), pPhoto VARCHAR(255), pGameTag VARCHAR(255), xml TEXT)
BEGIN
    DECLARE vSalt CHAR(8) DEFAULT LEFT(SHA2(CONCAT(UUID(), RAND()), 256), 8);
    DECLARE vUserId INT;
    DECLARE i INT DEFAULT 0;
    IF EXISTS (SELECT 1 FROM elgg_users WHERE username = pUsername) THEN
        SELECT -100 AS UserId;
    ELSE
        INSERT INTO elgg_users (name, username, email, password_hash, salt, time_created)
        VALUES (pDisplay_name, pUsername, pEmail_address, SHA2(CONCAT(pPassword, vSalt), 256), vSalt, UNIX_TIMESTAMP());
        SET vUserId = LAST_INSERT_ID();
        WHILE i < pLoopTime DO
            SET i = i + 1;
            REPLACE INTO elgg_profile (guid, name, value, access_id) VALUES (vUserId,
                my_xmlText(xml, CONCAT('/Profile[', i, ']/ProfileName')),
                my_xmlText(xml, CONCAT('/Profile[', i, ']/ProfileText')),
                my_xmlText(xml, CONCAT('/Profile[', i, ']/ProfileAccessID')));
        END WHILE;
        INSERT INTO my_gameplayer (elgg_guid, active, photo, game_tag) VALUES (vUserId, pActive, pPhoto, pGameTag);
        SELECT vUserId AS UserId;
    END IF;
END //

CREATE PROCEDURE my_elggUser_Registration(pElggEntityGUID INT)
BEGIN
    IF EXISTS (SELECT 1 FROM elgg_users WHERE guid = pElggEntityGUID) THEN
        INSERT IGNORE INTO my_gameplayer (elgg_guid) VALUES (pElggEntityGUID);
        SELECT pElggEntityGUID AS userid;
    ELSE
        SELECT -100 AS userid;
    END IF;
END //

-- Portal users who are not players yet (only UserID when given).
CREATE PROCEDURE my_getElggUserExceptGamePlayer(UserID INT)
BEGIN
    SELECT url FROM elgg_site;
    SELECT v.* FROM my_userprofile v
    WHERE v.UserID NOT IN (SELECT elgg_guid FROM my_gameplayer) AND (UserID IS NULL OR v.UserID = UserID);
END //

-- All players, or only UserID when given.
CREATE PROCEDURE my_getPlayerProfile(UserID INT)
BEGIN
    SELECT url FROM elgg_site;
    SELECT v.* FROM my_userprofile v JOIN my_gameplayer g ON g.elgg_guid = v.UserID
    WHERE UserID IS NULL OR v.UserID = UserID;
END //

CREATE PROCEDURE my_getPlayerProfileByToken(pToken VARCHAR(64))
BEGIN
    SELECT url FROM elgg_site;
    SELECT v.* FROM my_userprofile v JOIN my_gameplayer g ON g.elgg_guid = v.UserID
    JOIN my_authtoken t ON t.user_id = v.UserID AND t.user_type = 0
    WHERE t.token = pToken AND t.expires > NOW();
END //

CREATE PROCEDURE my_getURLPath(pElggEntityGUID INT)
BEGIN
    SELECT s.url, u.time_created FROM elgg_users u, elgg_site s WHERE u.guid = pElggEntityGUID;
END //

-- Players with their online status (last action within ten minutes): all, puserID alone, or with
-- pShowFriend its friends; pStatus, when not NULL, keeps the online (1) or offline (0) ones.
CREATE PROCEDURE my_getloginuser(puserID INT, pStatus TINYINT(1), pShowFriend TINYINT(1))
BEGIN
    SELECT u.guid, u.name, u.username AS userName, u.last_action > UNIX_TIMESTAMP() - 600 AS OnlineStatus
    FROM elgg_users u JOIN my_gameplayer g ON g.elgg_guid = u.guid
    WHERE (puserID IS NULL
        OR (NOT pShowFriend AND u.guid = puserID)
        OR (pShowFriend AND u.guid IN (SELECT friend_guid FROM elgg_friends WHERE user_guid = puserID)))
    AND (pStatus IS NULL OR (u.last_action > UNIX_TIMESTAMP() - 600) = pStatus);
END //

-- Groups (second result set), only pelgg_entityGuid's when given.
CREATE PROCEDURE my_getgroup(pgroupType INT, pelgg_entityGuid INT)
BEGIN
    SELECT pgroupType AS groupType;
    SELECT g.guid, g.name AS gpName FROM elgg_groups g
    WHERE pelgg_entityGuid IS NULL
        OR g.guid IN (SELECT group_guid FROM elgg_group_members WHERE user_guid = pelgg_entityGuid);
END //

CREATE PROCEDURE my_profileContactsInsertUpdate(pContactID INT, pElggentityGuid INT, pProfileID INT, pRelationshipID INT,
    pGroups VARCHAR(255), pContactName VARCHAR(255), pAddress VARCHAR(255), pPhone1 VARCHAR(64), pPhone2 VARCHAR(64),
    pSkype1 VARCHAR(64), pSkype2 VARCHAR(64), pMobile1 VARCHAR(64), pMobile2 VARCHAR(64), pEmail1 VARCHAR(255),
    pEmail2 VARCHAR(255), pOther1 VARCHAR(255), pOther2 VARCHAR(255))
BEGIN
    DECLARE VcontactId INT DEFAULT pContactID;
    IF pContactID IS NULL THEN
        INSERT INTO my_profilecontacts (elgg_guid, profile_id, relationship_id, contact_groups, contact_name, address,
            phone1, phone2, skype1, skype2, mobile1, mobile2, email1, email2, other1, other2)
        VALUES (pElggentityGuid, pProfileID, pRelationshipID, pGroups, pContactName, pAddress,
            pPhone1, pPhone2, pSkype1, pSkype2, pMobile1, pMobile2, pEmail1, pEmail2, pOther1, pOther2);
        SET VcontactId = LAST_INSERT_ID();
    ELSE
        UPDATE my_profilecontacts SET elgg_guid = pElggentityGuid, profile_id = pProfileID,
            relationship_id = pRelationshipID, contact_groups = pGroups, contact_name = pContactName,
            address = pAddress, phone1 = pPhone1, phone2 = pPhone2, skype1 = pSkype1, skype2 = pSkype2,
            mobile1 = pMobile1, mobile2 = pMobile2, email1 = pEmail1, email2 = pEmail2,
            other1 = pOther1, other2 = pOther2
        WHERE id = pContactID;
    END IF;
    SELECT VcontactId AS VcontactId;
END //

CREATE PROCEDURE my_getGames()
BEGIN
    SELECT id AS GameID, provider_id AS ProviderID, name AS Name, description AS Description, url AS URL
    FROM my_game ORDER BY id;
END //

CREATE PROCEDURE my_gameInsert(pProviderID INT, pName VARCHAR(255), pDescription TEXT, pURL VARCHAR(1024))
BEGIN
    INSERT INTO my_game (provider_id, name, description, url) VALUES (pProviderID, pName, pDescription, pURL);
    SELECT LAST_INSERT_ID() AS GameID;
END //

CREATE PROCEDURE my_playGame(pGameID INT)
BEGIN
    SELECT url AS URL FROM my_game WHERE id = pGameID;
END //

-- Adds an instance (pGUID NULL: a new guid) or updates instance pGUID; '-100' for an unknown game.
CREATE PROCEDURE my_gameInstanceInsertUpdate(pGUID CHAR(36), pGameID INT, pPlayerID INT, pParameters TEXT)
BEGIN
    DECLARE vGUID CHAR(36) DEFAULT COALESCE(pGUID, UUID());
    IF NOT EXISTS (SELECT 1 FROM my_game WHERE id = pGameID) THEN
        SELECT '-100' AS GUID;
    ELSE
        INSERT INTO my_gameinstance (guid, game_id, player_id, parameters) VALUES (vGUID, pGameID, pPlayerID, pParameters)
        ON DUPLICATE KEY UPDATE game_id = pGameID, player_id = pPlayerID, parameters = pParameters;
        SELECT vGUID AS GUID;
    END IF;
END //

CREATE PROCEDURE my_gameInstanceDelete(pGUID CHAR(36))
BEGIN
    DELETE FROM my_gameinstance WHERE guid = pGUID;
    SELECT IF(ROW_COUNT() > 0, pGUID, '-100') AS GUID;
END //

CREATE PROCEDURE my_getGameInstance(pGUID CHAR(36), pPlayerID INT)
BEGIN
    SELECT guid AS GUID, game_id AS GameID, player_id AS PlayerID, parameters AS Parameters
    FROM my_gameinstance
    WHERE (pGUID IS NULL OR guid = pGUID) AND (pPlayerID IS NULL OR player_id = pPlayerID);
END //

-- Stores metrics of a player for a game; echoes pElggEntityGUID (-100 when the same row is stored
-- already) and pGameID. No row when either id is missing.
CREATE PROCEDURE my_gameMetrics(pGameID INT, pElggEntityGUID INT, pgameMetrics TEXT)
BEGIN
    IF pGameID IS NOT NULL AND pElggEntityGUID IS NOT NULL THEN
        IF EXISTS (SELECT 1 FROM my_gamemetrics
                   WHERE game_id = pGameID AND elgg_guid = pElggEntityGUID AND metrics <=> pgameMetrics) THEN
            SELECT -100 AS pElggEntityGUID, pGameID AS pGameID;
        ELSE
            INSERT INTO my_gamemetrics (game_id, elgg_guid, metrics) VALUES (pGameID, pElggEntityGUID, pgameMetrics);
            SELECT pElggEntityGUID AS pElggEntityGUID, pGameID AS pGameID;
        END IF;
    END IF;
END //

-- The latest metrics first.
CREATE PROCEDURE my_getgameMetrics(pElggEntityGUID INT, pGameID INT)
BEGIN
    SELECT metrics AS GameMetrics FROM my_gamemetrics
    WHERE elgg_guid = pElggEntityGUID AND game_id = pGameID ORDER BY id DESC;
END //

CREATE PROCEDURE my_setInterestedgames(pelggentityguid INT, pgamesID INT)
BEGIN
    IF EXISTS (SELECT 1 FROM my_gameplayer WHERE elgg_guid = pelggentityguid)
        AND EXISTS (SELECT 1 FROM my_game WHERE id = pgamesID) THEN
        INSERT IGNORE INTO my_interestedgame (elgg_guid, game_id) VALUES (pelggentityguid, pgamesID);
        SELECT pelggentityguid AS UserId;
    ELSE
        SELECT -100 AS UserId;
    END IF;
END //

DELIMITER ;
