-- Stand-in of SQL Server for 005 MpfDbView: the configuration database's list of transaction log servers, with a seed.
DROP TABLE IF EXISTS TranLogServer;
CREATE TABLE TranLogServer (
	ServerName varchar(128) NOT NULL,
	LogDBName  varchar(128) NOT NULL,
	Active     smallint     NOT NULL
);
INSERT INTO TranLogServer VALUES
	('localhost', 'MPFTranLogData', 1),
	('retired',   'MPFTranLogOld',  0);
