-- SQLite schema of a BlogGather database: the start creates new project databases and the accounts database from it.
-- Ids are declared "int" (not "integer") so that System.Data.SQLite reads them back as Int32; the DALs give each new id as GetMaxId (max+1).
CREATE TABLE IF NOT EXISTS AU_LayerNode (
	AU_LayerNodeID int NOT NULL PRIMARY KEY,
	AU_ParentLayerNodeID int,
	AU_UrlLayer int,
	AU_UrlAddress nvarchar(2000),
	AU_UrlTitle nvarchar(500),
	AU_UrlContent ntext,
	AU_IsVisit int,
	AU_IsContainsPic int,
	AU_RemoveSameOffset1 int,
	AU_RemoveSameOffset2 int,
	AU_LastUpdateDate datetime,
	AU_TaskName nvarchar(500),
	AU_ReserveInt7 int,
	AU_ReserveInt8 int,
	AU_ReserveNStr1 nvarchar(500),
	AU_ReserveDateTime1 datetime
);
CREATE TABLE IF NOT EXISTS AU_AccountInfo (
	AU_AccountInfoID int NOT NULL PRIMARY KEY,
	AU_BlogApiUrl nvarchar(500),
	AU_UserName nvarchar(200),
	AU_Password nvarchar(200),
	AU_BlogUrl nvarchar(500),
	AU_BlogName nvarchar(200),
	AU_CustomBlogName nvarchar(200)
);
