#!/usr/bin/env python3
"""Makes the blank placeholder content the game loads: textures, songs and XACT sound files in
the formats MonoGame reads, and the sprite fonts through MonoGame's content builder (mgcb).
The asset names are read from the Content.Load calls in src/*.cs.
Run from the repository root: python3 Content/make_placeholders.py
Needs: oggenc (Debian vorbis-tools), fonts-dejavu-core, and the dotnet tool dotnet-mgcb
(dotnet tool restore)."""
import glob, os, re, struct, subprocess, tempfile

ROOT = os.path.dirname(os.path.abspath(__file__))
SRC = os.path.join(ROOT, "..", "src")
CUES = ["BLAZEBUR", "BUBBLE", "COMPUT27", "CROSSBOW", "DrumBeat", "FOOTSTEP", "FastDrumBeat", "HARP",
        "PLOP2", "SMALLFLA", "Victory", "bonus 01", "bonus 04", "menu option change", "youlost",
        "youwon", "SWORD2"] + ["SWORDHI%d" % i for i in range(2, 10)]
# name: (font file, size)
FONTS = {"Text": ("DejaVuSans", 12), "Smalltext": ("DejaVuSans", 10), "SmalltextBold": ("DejaVuSans-Bold", 10),
         "StoryText": ("DejaVuSans", 14), "BigText": ("DejaVuSans-Bold", 24), "SemiBigText": ("DejaVuSans", 18),
         "TimesNewRoman": ("DejaVuSerif", 14)}
SONG_MS = 3000
CLEAR, WHITE, LIGHT, MID, DARK = (0, 0, 0, 0), (255, 255, 255, 255), (200, 200, 200, 255), (160, 160, 160, 255), (80, 80, 80, 255)
TRANSPARENT = re.compile(r"^(Transitions\\|Tiles\\Sandstorm\\Sandstorm Transition|Tiles\\corner|Tiles\\from|"
                         r"Tiles\\darkenedtile$|Tiles\\reddenedfile$|aura|whiteAura$|portallight$)")


def asset_names():
    names = {}
    for path in sorted(glob.glob(os.path.join(SRC, "*.cs"))):
        text = open(path, encoding="utf-8").read()
        for kind, verbatim, name in re.findall(r'Content\.Load<(\w+)>\((@?)"((?:[^"\\]|\\.)*)"\)', text):
            names.setdefault(kind, set()).add(name if verbatim else name.replace("\\\\", "\\"))
    return names


def varint(n):
    out = b""
    while n >= 0x80:
        out += bytes([n & 0x7F | 0x80])
        n >>= 7
    return out + bytes([n])


def xnb_string(s):
    data = s.encode("utf-8")
    return varint(len(data)) + data


def xnb(readers, body):
    content = varint(len(readers)) + b"".join(xnb_string(r) + struct.pack("<i", 0) for r in readers) + varint(0) + varint(1) + body
    return b"XNBd" + bytes([5, 1]) + struct.pack("<I", 10 + len(content)) + content


def write(name, data):
    path = os.path.join(ROOT, *name.split("\\"))
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "wb") as f:
        f.write(data)


def texture(width, rows):
    """rows: one RGBA colour per row, each row one flat colour."""
    pixels = b"".join(bytes(colour) * width for colour in rows)
    body = struct.pack("<iIII", 0, width, len(rows), 1) + struct.pack("<I", len(pixels)) + pixels
    return xnb(["Microsoft.Xna.Framework.Content.Texture2DReader"], body)


def texture_for(name):
    if name == "pixel":
        return texture(1, [WHITE])
    if name in ("Interface\\HUD", "Interface\\HUDDialogue"):
        # Opaque over the status bar (y < 24) and the lower panels (y >= 600), clear over the map.
        frame = LIGHT if name == "Interface\\HUD" else DARK
        return texture(1, [frame if y < 24 or y >= 600 else CLEAR for y in range(768)])
    if TRANSPARENT.match(name):
        return texture(1, [CLEAR])
    return texture(1, [MID if name.startswith("Units\\") else LIGHT])


def songs(names):
    raw = tempfile.NamedTemporaryFile(suffix=".raw", delete=False)
    raw.write(bytes(22050 * 2))
    raw.close()
    for folder in sorted({n.split("\\")[0] for n in names}):
        os.makedirs(os.path.join(ROOT, folder), exist_ok=True)
        subprocess.run(["oggenc", "-Q", "-r", "-C", "1", "-R", "22050", "-B", "16", "-o",
                        os.path.join(ROOT, folder, "silent.ogg"), raw.name], check=True)
    os.unlink(raw.name)
    for name in names:
        body = xnb_string("silent.ogg") + varint(2) + struct.pack("<i", SONG_MS)
        write(name + ".xnb", xnb(["Microsoft.Xna.Framework.Content.SongReader",
                                  "Microsoft.Xna.Framework.Content.Int32Reader"], body))


def fonts(names):
    work = tempfile.mkdtemp()
    for name in names:
        face, size = FONTS[name]
        with open(os.path.join(work, name + ".spritefont"), "w") as f:
            f.write('<?xml version="1.0" encoding="utf-8"?>\n'
                    '<XnaContent xmlns:Graphics="Microsoft.Xna.Framework.Content.Pipeline.Graphics">\n'
                    '<Asset Type="Graphics:FontDescription"><FontName>/usr/share/fonts/truetype/dejavu/%s.ttf</FontName>'
                    '<Size>%d</Size><Spacing>0</Spacing><UseKerning>true</UseKerning><Style>Regular</Style>'
                    '<CharacterRegions><CharacterRegion><Start>&#32;</Start><End>&#126;</End></CharacterRegion>'
                    '</CharacterRegions></Asset></XnaContent>\n' % (face, size))
    env = dict(os.environ, DOTNET_ROLL_FORWARD="Major")
    subprocess.run(["dotnet", "mgcb", "/platform:DesktopGL", "/outputDir:" + ROOT, "/intermediateDir:" + os.path.join(work, "obj"),
                    "/workingDir:" + work, "/importer:FontDescriptionImporter", "/processor:FontDescriptionProcessor"]
                   + ["/build:%s.spritefont" % n for n in sorted(names)], check=True, env=env, cwd=os.path.join(ROOT, ".."))


def xact():
    """One silent PCM wave, a sound bank with a simple cue on it for each name, and the
    categories Global, Default and Music."""
    wave = bytes(2205 * 2)  # 0.1 s, 22050 Hz, mono, 16 bit
    fmt = 0 | 1 << 2 | 22050 << 5 | 2 << 23 | 1 << 31
    bank = struct.pack("<ii", 0, 1) + b"Wave Bank".ljust(64, b"\0") + struct.pack("<iiiiQ", 24, 0, 0, 0, 0)
    entry = struct.pack("<iIiiii", 0, fmt, 0, len(wave), 0, 0)
    head = 52
    segments = [(head, len(bank)), (head + len(bank), len(entry)), (0, 0), (0, 0), (head + len(bank) + len(entry), len(wave))]
    xwb = b"WBND" + struct.pack("<ii", 46, 44) + b"".join(struct.pack("<ii", *s) for s in segments) + bank + entry + wave
    write("Sound\\Wave Bank.xwb", xwb)

    cats = ["Global", "Default", "Music"]
    names = b"".join(c.encode() + b"\0" for c in cats)
    catdata = b"".join(struct.pack("<BHHBHBB", 0xFF, 0, 0, 0, 0, 0xB4, 0x3 if c == "Music" else 0x2) for c in cats)
    head = 77
    xgs = (b"XGSF" + struct.pack("<HHHIIB", 0, 42, 0, 0, 0, 3) + struct.pack("<HHHHHHH", len(cats), 0, 0, 0, 0, 0, 0)
           + struct.pack("<11I", head, head + len(catdata), 0, 0, 0, 0, head + len(catdata), head + len(catdata) + len(names), 0, 0, 0)
           + catdata + names)
    write("Sound\\SacculusStrategy.xgs", xgs)

    cuenames = b"\0".join(c.encode() for c in CUES) + b"\0"
    head = 74
    banknames = head
    cuenames_at = banknames + 64
    sounds_at = cuenames_at + len(cuenames)
    sound = struct.pack("<BHBhBHHB", 0, 1, 0xB4, 0, 0, 0, 0, 0)
    cues_at = sounds_at + len(sound)
    cues = b"".join(struct.pack("<BI", 0, sounds_at) for _ in CUES)
    xsb = (b"SDBK" + struct.pack("<HHHIIB", 0, 43, 0, 0, 0, 3)
           + struct.pack("<HHHHBHHH", len(CUES), 0, 0, len(CUES), 1, 1, len(cuenames), 0)
           + struct.pack("<10I", cues_at, 0, cuenames_at, 0, 0, 0, banknames, 0, 0, sounds_at)
           + b"Wave Bank".ljust(64, b"\0") + cuenames + sound + cues)
    write("Sound\\Sound Bank.xsb", xsb)


if __name__ == "__main__":
    found = asset_names()
    for name in found["Texture2D"]:
        write(name + ".xnb", texture_for(name))
    songs(found["Song"])
    xact()
    fonts(found["SpriteFont"])
