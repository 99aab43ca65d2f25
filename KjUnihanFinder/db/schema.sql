-- KjUnihanFinder's database: the tables and columns the program reads.
-- ucs is five lowercase hex digits (04e00); glyph params are in TTFStream's header / path formats.
create table mojiinfo (
  glyphName varchar(16) primary key,
  ucs       varchar(5),
  jisx0213  varchar(5),
  jisx0212  varchar(4),
  jisx0208  varchar(4),
  ibmCd     varchar(4),
  xeroxCd   varchar(7),
  kakusuu   int,
  busyuNo   int,
  yomiList  varchar(200)
);
create table yomi (ucs varchar(5), yomi varchar(20));
-- image: Base64 of a 32x32 one-bit glyph, rows high bit first, a set bit is white
create table busyu (seq int, code int, name varchar(20), image text);
create table glyph (glyphName varchar(16), seq1 int, seq2 int, params varchar(200));
create table ruiji (ucs varchar(5), ucs2 varchar(5));
create table ucsMap (ucs varchar(5), glyphName varchar(16));
-- the glyph box of each font (A / B), as TTFStream.makeGlyphAllHead writes it
create table fontinfo (font varchar(1), params varchar(200));
