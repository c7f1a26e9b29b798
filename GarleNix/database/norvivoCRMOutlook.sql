CREATE TABLE IF NOT EXISTS norvivo_outlook_version (versionno REAL);
INSERT INTO norvivo_outlook_version (versionno) SELECT 3.3 WHERE NOT EXISTS (SELECT 1 FROM norvivo_outlook_version);
CREATE TABLE IF NOT EXISTS norvivo_outlook_users (userid INTEGER PRIMARY KEY AUTOINCREMENT, vtusername CHAR(100), vturl CHAR(500), vtaccesskey CHAR(100), rememberenabled INT(1) DEFAULT(0), autologin INT(1) DEFAULT(0));
CREATE TABLE IF NOT EXISTS norvivo_outlook_activeuser (userid INTEGER);
CREATE TABLE IF NOT EXISTS norvivo_outlook_userpreferences (userid INTEGER, synccontactsfolderid CHAR(300), synccalendarfolderid CHAR(300), synctasksfolderid CHAR(300), decideonconflict INT(1) DEFAULT(0), outlookwinconflict INT(1) DEFAULT(0), norvivowinconflict INT(1) DEFAULT(1), showeditmessagebox INT(1) DEFAULT(1), enabledebuglog INT(1) DEFAULT(0), language CHAR(10) DEFAULT('en-US'), syncdirection int(1) DEFAULT(0), activitytype CHAR(50) DEFAULT(0));
CREATE TABLE IF NOT EXISTS norvivo_outlook_synctime (userid INTEGER, vtusername CHAR(100), folderid CHAR(300), outlooksynctime CHAR(50), norvivosynctime CHAR(50), synckey CHAR(100));
CREATE TABLE IF NOT EXISTS norvivo_outlook_deleteditems (userid INTEGER, folderid CHAR(300), olitementryid CHAR(300), lastmodificationtime CHAR(50));
CREATE TABLE IF NOT EXISTS norvivo_outlook_mappedrecords (outlookmodifiedtime CHAR(500), vtigermodifiedtime CHAR(500), vtigerid CHAR(100), outlookid CHAR(300));
