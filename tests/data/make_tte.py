# Makes test.tte (run with Debian's python3-fonttools): a TrueType EUDC font whose first cmap
# record is platform 3, encoding 1, format 4, mapping U+E000-U+E002 (a 3/10 format 12 record
# follows, without which fontconfig sees no characters); E000 is a square, E001 has no outline,
# E002 a bar. Its glyphs are the last ones of the font, in code order, as TteStream
# expects of an EUDC font.
from fontTools.fontBuilder import FontBuilder
from fontTools.pens.ttGlyphPen import TTGlyphPen
from fontTools.ttLib.tables._c_m_a_p import cmap_format_4, cmap_format_12

def glyph(*rects):
    pen = TTGlyphPen(None)
    for x1, y1, x2, y2 in rects:
        pen.moveTo((x1, y1)); pen.lineTo((x1, y2)); pen.lineTo((x2, y2)); pen.lineTo((x2, y1)); pen.closePath()
    return pen.glyph()

order = [".notdef", "uniE000", "uniE001", "uniE002"]
fb = FontBuilder(1000, isTTF=True)
fb.setupGlyphOrder(order)
fb.setupCharacterMap({0xE000: "uniE000", 0xE001: "uniE001", 0xE002: "uniE002"})
fb.setupGlyf({".notdef": glyph((50, 0, 450, 700)), "uniE000": glyph((100, 0, 900, 800)), "uniE001": glyph(), "uniE002": glyph((100, 350, 900, 450))})
fb.setupHorizontalMetrics({g: (1000, 0) for g in order})
fb.setupHorizontalHeader(ascent=880, descent=-120)
fb.setupNameTable({"familyName": "EUDC Test", "styleName": "Regular"})
fb.setupOS2(sTypoAscender=880, sTypoDescender=-120, usWinAscent=880, usWinDescent=120)
fb.setupPost()
sub = cmap_format_4(4)
sub.platformID, sub.platEncID, sub.language, sub.cmap = 3, 1, 0, fb.font["cmap"].getcmap(3, 1).cmap
ucs4 = cmap_format_12(12)
ucs4.platformID, ucs4.platEncID, ucs4.language, ucs4.cmap = 3, 10, 0, sub.cmap
fb.font["cmap"].tables = [sub, ucs4]
fb.save("test.tte")
