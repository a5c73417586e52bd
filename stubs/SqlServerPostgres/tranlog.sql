-- Stand-in of SQL Server for 005 MpfDbView: the transaction log database's batch queue, with a seed of
-- batches and actions of several statuses (one batch has no actions).
DROP TABLE IF EXISTS BM_Actions;
DROP TABLE IF EXISTS BM_Batches;
CREATE TABLE BM_Batches (
	batch_id        varchar(64) PRIMARY KEY,
	action_count    int NOT NULL,
	response        text,
	status          int NOT NULL,
	batch_completed timestamp,
	error_code      int,
	batch_submitted timestamp NOT NULL
);
CREATE TABLE BM_Actions (
	action_id     varchar(64) PRIMARY KEY,
	batch_id      varchar(64) NOT NULL REFERENCES BM_Batches ON DELETE CASCADE,
	computer_name varchar(255),
	trustee_info  varchar(255),
	order_number  int NOT NULL,
	request       text,
	response      text,
	retrynum      int NOT NULL,
	totalretry    int NOT NULL,
	nextRetryTime timestamp,
	laststabtime  int,
	heartbeat     int,
	retryinterval int,
	status        int NOT NULL,
	retryType     int NOT NULL,
	retryFailure  int NOT NULL
);
INSERT INTO BM_Batches VALUES
	('B-0001', 2, NULL, 4, NULL, NULL, '2024-03-01 09:00:00'),
	('B-0002', 1, '<response><result>ok</result></response>', 0, '2024-03-01 10:05:00', 0, '2024-03-01 10:00:00'),
	('B-0003', 1, '<response><error code="5">access denied</error></response>', 1, '2024-03-02 11:00:00', 5, '2024-03-02 10:58:00'),
	('B-0004', 1, NULL, 10, NULL, NULL, '2024-03-03 08:00:00'),
	('B-0005', 0, NULL, 6, NULL, NULL, '2024-03-04 12:00:00');
INSERT INTO BM_Actions VALUES
	('A-0001', 'B-0001', 'WEB01', 'hosting\admin', 1, '<executeXml><procedure>CreateSite</procedure></executeXml>', NULL, 0, 3, '2024-03-01 09:10:00', 0, 30, 60, 4, 0, 0),
	('A-0002', 'B-0001', 'WEB02', 'hosting\admin', 2, '<executeXml><procedure>CreateZone</procedure></executeXml>', NULL, 0, 3, '2024-03-01 09:10:00', 0, 30, 60, 4, 1, 0),
	('A-0003', 'B-0002', 'SQL01', 'hosting\dba', 1, '<executeXml><procedure>CreateDatabase</procedure></executeXml>', '<response><result>ok</result></response>', 0, 3, NULL, 0, 30, 60, 0, 0, 0),
	('A-0004', 'B-0003', 'DNS01', 'hosting\admin', 1, '<executeXml><procedure>DeleteZone</procedure></executeXml>', '<response><error code="5">access denied</error></response>', 3, 3, NULL, 0, 30, 60, 15, 2, 1),
	('A-0005', 'B-0004', 'MAIL01', 'hosting\admin', 1, '<executeXml><procedure>CreateMailbox</procedure></executeXml>', '<response><error code="1">busy</error></response>', 1, 5, '2024-03-03 08:30:00', 0, 30, 120, 10, 1, 0);
