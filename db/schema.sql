-- Document database (PostgreSQL in place of the original database server): only the tables
-- and columns that the program reads or writes.

create table partner (
    nrpar00 bigint primary key
);

create table physischesarchiv (
    physischesarchivnr integer primary key,
    beschreibung varchar(100) not null default ''
);

-- Word templates; bcpl/bcpt/bcw/bch: the barcode's place and size in points,
-- bchorizontal 1 = horizontal, 0 = turned; barcodetype "1" = values from
-- sp_get_OnDoc_barcodetype_and_value, any other = barcode font with datamatrixcontent
-- ([DOKUMENTID] stands for the document's ID).
create table office_vorlage (
    office_vorlagenr integer primary key,
    kopfzeile_generieren boolean not null default false,
    bcpt integer not null default 0,
    bcpl integer not null default 0,
    bcw integer not null default 0,
    bch integer not null default 0,
    bchorizontal integer not null default 1,
    barcodetype varchar(10) not null default '',
    datamatrixcontent varchar(255) not null default '',
    vorlage bytea
);

create table dokumenttyp (
    dokumenttypnr integer primary key,
    vertrag boolean not null default false,
    physisches_archiv integer not null references physischesarchiv,
    office_vorlagenr integer not null references office_vorlage,
    versandstrasse_moeglich integer not null default 0,
    versandstrasse_firstdoc integer not null default 0
);

-- The field values of a template type: the template's bookmark feldname gets wert.
create table dokumentwert (
    dokumenttypnr integer not null references dokumenttyp,
    feldname varchar(100) not null,
    wert varchar(1000) not null default '',
    aktiv integer not null default 1
);

create table mitarbeiter (
    mitarbeiternr integer primary key,
    tgnummer varchar(20) not null unique,
    name varchar(100) not null,
    teamnr integer not null default 0
);

-- Where a template's barcode place and size (orig_*) are mapped to another.
create table ondocbarcodempping (
    orig_bcpt integer not null,
    orig_bcpl integer not null,
    orig_bcw integer not null,
    orig_bch integer not null,
    bcpt integer not null,
    bcpl integer not null,
    bcw integer not null,
    bch integer not null,
    bchorizontal integer not null default 1
);

-- barcodetextposition: "oben" puts the readable line above the barcode, anything else below.
create table ondoc_appparams (
    barcodefont varchar(100) not null,
    barcodefontsize integer not null,
    zusatzfont varchar(100) not null,
    zusatzfontsize integer not null,
    barcodetextposition varchar(20) not null default 'unten'
);

create sequence dokument_seq;

-- A created document: its record and the generated file. The ID has 22 characters, like an
-- attachment's ("DOK" and 19 digits).
create table dokument (
    dokumentid varchar(22) primary key default 'DOK' || lpad(nextval('dokument_seq')::text, 19, '0'),
    partnernr bigint not null references partner,
    dokumenttypnr integer not null references dokumenttyp,
    ersteller integer not null,
    verantwortlich integer not null,
    zustaendig integer not null,
    team integer not null,
    unterschrift_links integer not null,
    unterschrift_rechts integer not null,
    status integer not null,
    dokumentdatum varchar(10) not null,
    termin varchar(10) not null,
    bezeichnung varchar(255) not null default '',
    approval1 integer not null default 0,
    approval2 integer not null default 0,
    approved integer not null default 0,
    dokument bytea
);

-- Barcode type "1" of a created document: a DataMatrix whose content names the document,
-- its partner and type, square (edge length = the smaller side of the template's barcode),
-- with the readable ID grouped in fours. A non-empty argument takes the place of the
-- computed value. Columns in the order that create_paketdoc reads them.
create function sp_get_OnDoc_barcodetype_and_value(
    dokumentid text, "DokumentidBR" text, "BARCODEFONTNAME" text, "BARCODEFONTSIZE" text,
    "BarcodeKantenlaenge" text)
returns table (barcodetype text, content text, dokumentidbr text, formatn text, text text,
    kantenlaenge text, zusatzfont text, zusatzfontsize integer, width integer, height integer)
language sql as $$
    select v.barcodetype::text,
           d.dokumentid || '|' || d.partnernr || '|' || d.dokumenttypnr,
           k.br,
           'DataMatrix',
           'Dok. ' || k.br,
           k.kante::text,
           coalesce(nullif("BARCODEFONTNAME", ''), a.zusatzfont),
           coalesce(nullif("BARCODEFONTSIZE", '')::integer, a.zusatzfontsize),
           k.kante,
           k.kante
    from dokument d
    join dokumenttyp t on t.dokumenttypnr = d.dokumenttypnr
    join office_vorlage v on v.office_vorlagenr = t.office_vorlagenr
    cross join (select * from ondoc_appparams limit 1) a
    cross join lateral (select
        coalesce(nullif("DokumentidBR", ''), regexp_replace(d.dokumentid, '(.{4})(?!$)', '\1 ', 'g')) as br,
        coalesce(nullif("BarcodeKantenlaenge", '')::integer, least(v.bcw, v.bch)) as kante) k
    where d.dokumentid = sp_get_OnDoc_barcodetype_and_value.dokumentid
$$;
