-- ERP catalog of the SQL Server stand-in (SQLite dialect): lists, shipments, shipping lists and
-- the procedures the program calls.
CREATE TABLE sVPUL (ID INTEGER PRIMARY KEY, IDS NVARCHAR(50));
CREATE TABLE sVPULpol (ID INTEGER PRIMARY KEY, RefAg INT REFERENCES sVPUL (ID), IDS NVARCHAR(50), Popis NVARCHAR(100));
CREATE TABLE VTbPPLPack (ID INTEGER PRIMARY KEY, VPrFirma NVARCHAR(100), VPrJmeno NVARCHAR(100), VPrStorno BIT);
CREATE TABLE VTbPPLPackpol (ID INTEGER PRIMARY KEY, RefAg INT REFERENCES VTbPPLPack (ID), VPrPackNumber NVARCHAR(50));
CREATE TABLE VTbDopravaBal (ID INTEGER PRIMARY KEY, Cislo NVARCHAR(20), VprPaleta NVARCHAR(50), VprDatum DATETIME,
    RefVPrTypBaliku INT REFERENCES sVPULpol (ID), VPrDatUzavreno DATETIME, RefUzavrel INT, Podpis VARBINARY);
CREATE TABLE VTbDopravaBalpol (ID INTEGER PRIMARY KEY, RefAg INT REFERENCES VTbDopravaBal (ID),
    VprRefBal INT REFERENCES VTbPPLPackpol (ID), VPrCisloBal NVARCHAR(50), VPrFirma NVARCHAR(100), VPrJmeno NVARCHAR(100), RefUser INT);

-- Procedures: Params in call order; the last SELECT's columns fill the OUTPUT parameters.
CREATE TABLE Procedures (Name NVARCHAR(100) PRIMARY KEY, Params NVARCHAR(200), Body NVARCHAR(4000));
INSERT INTO Procedures VALUES
    ('PROC_InsertVtbDopravaBalpol', '@RefAg, @PackID, @User, @ID',
     'INSERT INTO VTbDopravaBalpol (RefAg, VprRefBal, VPrCisloBal, VPrFirma, VPrJmeno, RefUser)
          SELECT @RefAg, VTbPPLPackpol.ID, VPrPackNumber, VPrFirma, VPrJmeno, @User
          FROM VTbPPLPackpol INNER JOIN VTbPPLPack ON VTbPPLPack.ID = VTbPPLPackpol.RefAg WHERE VTbPPLPackpol.ID = @PackID;
      SELECT CASE WHEN changes() > 0 THEN last_insert_rowid() END AS ID'),
    ('PROC_CloseVtbDopravaBal', '@ID, @User, @Podpis',
     'UPDATE VTbDopravaBal SET VPrDatUzavreno = datetime(''now'', ''localtime''), RefUzavrel = @User, Podpis = @Podpis WHERE ID = @ID'),
    ('PROC_InsertVtbDopravaBal', '@Paleta, @Typ, @User, @ID',
     'INSERT INTO VTbDopravaBal (Cislo, VprPaleta, VprDatum, RefVPrTypBaliku)
          SELECT IFNULL(MAX(CAST(Cislo AS INTEGER)), 0) + 1, @Paleta, datetime(''now'', ''localtime''), @Typ FROM VTbDopravaBal;
      SELECT last_insert_rowid() AS ID');

-- Seed: the workers' list 'Prac' and the parcel types 'TypBaliku'.
INSERT INTO sVPUL VALUES (1, 'Prac'), (2, 'TypBaliku');
INSERT INTO sVPULpol VALUES
    (1, 1, '101', 'Jan Dvořák'),
    (2, 1, '102', 'Eva Malá'),
    (3, 2, 'STD', 'Standardní'),
    (4, 2, 'PODPIS', 'S podpisem zákazníka'),
    (5, 2, 'EXPORT', 'Export'),
    (6, 2, 'OSTATNI', 'Bez filtru');

-- Shipments and their packages; shipment 3 is cancelled.
INSERT INTO VTbPPLPack VALUES
    (1, 'Alfa s.r.o.', 'Jan Novák', 0),
    (2, NULL, 'Petr Svoboda', 0),
    (3, 'Beta a.s.', 'Karel Beneš', 1),
    (4, 'Export Gamma GmbH', 'Hans Weber', 0);
INSERT INTO VTbPPLPackpol VALUES
    (1, 1, '1001'), (2, 1, '1002'), (3, 2, '2001'), (4, 3, '3001'), (5, 4, '4001'), (6, 4, '4002'), (7, 1, '1003');

-- Shipping lists: open ones of each type (2 on pallet P100), 5 closed, 6 without a type.
INSERT INTO VTbDopravaBal (ID, Cislo, VprPaleta, VprDatum, RefVPrTypBaliku, VPrDatUzavreno, RefUzavrel) VALUES
    (1, '1', '1', datetime('now', 'localtime'), 3, NULL, NULL),
    (2, '2', 'P100', datetime('now', 'localtime'), 4, NULL, NULL),
    (3, '3', '3', datetime('now', 'localtime'), 5, NULL, NULL),
    (4, '4', '4', datetime('now', 'localtime'), 6, NULL, NULL),
    (5, '5', '5', '2026-12-01 08:00:00', 3, '2026-12-01 10:00:00', 1),
    (6, '6', '6', datetime('now', 'localtime'), NULL, NULL, NULL);
INSERT INTO VTbDopravaBalpol VALUES (1, 5, 7, '1003', 'Alfa s.r.o.', 'Jan Novák', 1);
