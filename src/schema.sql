-- Tables of the system database (SystemTable, Companies) and of a company database (Settings).
-- Plain SQL that both SQL Server and the SQLite stand-in accept; run it on each database.
CREATE TABLE SystemTable (type NVARCHAR(10), section NVARCHAR(50), code NVARCHAR(50), value NVARCHAR(4000));
CREATE TABLE Companies (letter NVARCHAR(10), name NVARCHAR(100));
CREATE TABLE Settings (name NVARCHAR(100), value NVARCHAR(4000));
