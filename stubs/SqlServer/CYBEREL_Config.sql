-- CYBEREL_Config catalog of the SQL Server stand-in (SQLite dialect): the program's settings.
CREATE TABLE BalikySettings (ID INTEGER PRIMARY KEY, Name NVARCHAR(100), Value NVARCHAR(200));
INSERT INTO BalikySettings (Name, Value) VALUES
    ('BalikyDatabase', 'ERP'),
    ('StornoCol', 'VPrStorno'),
    ('Debug', 'False');

-- Parcel types: their conditions and whether closing a list needs the customer's signature.
-- EXPORT parcels are scanned with the prefix E (E4001); the rest of the number is the pack number.
CREATE TABLE BalikyFilters (IDS NVARCHAR(50), SQLWhere NVARCHAR(500), Signature BIT, SQLPackNumber NVARCHAR(500));
INSERT INTO BalikyFilters VALUES
    ('STD', NULL, 0, NULL),
    ('PODPIS', NULL, 1, NULL),
    ('EXPORT', 'VTbPPLPack.VPrFirma LIKE ''Export%''', 0, '@Cislo LIKE ''E%'' AND VTbPPLPackpol.VPrPackNumber = SUBSTRING(@Cislo, 2, 20)');
