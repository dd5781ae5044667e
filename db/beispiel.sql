-- Sample data for the example package (beispiel/PAKET.json) and the tests.

insert into partner (nrpar00) values (1001), (1002);

insert into physischesarchiv (physischesarchivnr, beschreibung) values (1, ''), (2, 'Tresor 7');

-- 1: letter with a generated header; 2: contract with a font barcode at a place that
-- OnDocBarcodeMpping moves; 3: contract with a barcode of type "1", turned.
insert into office_vorlage (office_vorlagenr, kopfzeile_generieren, bcpt, bcpl, bcw, bch, bchorizontal, barcodetype, datamatrixcontent) values
    (1, true, 0, 0, 0, 0, 1, '', ''),
    (2, false, 40, 380, 160, 40, 1, '0', '*[DOKUMENTID]*'),
    (3, false, 600, 500, 70, 50, 0, '1', '');

-- 100 may open a Versandstrasse package, 200 may only follow, 300 and 400 are contracts
-- outside the Versandstrasse.
insert into dokumenttyp (dokumenttypnr, vertrag, physisches_archiv, office_vorlagenr, versandstrasse_moeglich, versandstrasse_firstdoc) values
    (100, false, 1, 1, 1, 1),
    (200, false, 1, 1, 1, 0),
    (300, true, 2, 2, 0, 0),
    (400, true, 2, 3, 0, 0);

insert into dokumentwert (dokumenttypnr, feldname, wert, aktiv) values
    (100, 'Titel', 'Kundenbrief', 1),
    (100, 'Abteilung', 'Privatkunden', 1),
    (100, 'Betreff', 'nicht aktiv', 0),
    (200, 'Titel', 'Beilage', 1),
    (300, 'Titel', 'Kreditvertrag', 1),
    (400, 'Titel', 'Depotvertrag', 1);

insert into mitarbeiter (mitarbeiternr, tgnummer, name, teamnr) values
    (1, 'AB123', 'Anna Beispiel', 10),
    (2, 'CD456', 'Christian Dorn', 20),
    (3, 'EF789', 'Eva Fischer', 10);

insert into ondocbarcodempping (orig_bcpt, orig_bcpl, orig_bcw, orig_bch, bcpt, bcpl, bcw, bch, bchorizontal) values
    (40, 380, 160, 40, 30, 400, 150, 36, 1);

insert into ondoc_appparams (barcodefont, barcodefontsize, zusatzfont, zusatzfontsize, barcodetextposition) values
    ('Free 3 of 9', 28, 'Arial', 8, 'unten');
