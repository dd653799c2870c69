#!/usr/bin/env python3
"""Stand-in for Jalnotec's missing string resource, the one that Strings.Lookup reads.

The real texts are hidden and unknown, so none is guessed: every id that the code
passes to Strings.Lookup gets its own one-character placeholder, U+2460 + n (n is the
id's place in ascending order), which is never part of an input. The file is written
in the layout that Strings.Lookup reads: a shared key, then at offset id ^ -1857876332
an Int32 length and the UTF-16 text run through the inverse of StreamCipher.

Run from the checkout root:  python3 stubs/Jalnotec/make_strings.py
"""
import glob, os, re, struct

KEY = b"JalnotecStandIn!"
here = os.path.dirname(os.path.abspath(__file__))
sources = glob.glob(os.path.join(here, "..", "..", "Jalnotec", "src", "**", "*.cs"), recursive=True)
ids = sorted({int(i) for f in sources for i in re.findall(r"Strings\.Lookup\(\(?(-?\d+)", open(f, encoding="utf-8").read())})


def encipher(key, plain):
    """Inverse of StreamCipher.Apply: each mask depends on the enciphered byte before it."""
    salt = key[1]
    previous = ((len(plain) + 11) ^ (salt + 7)) & 0xFF
    state = (key[0] | (key[2] << 8)) + (previous << 3)
    bits = 0
    out = bytearray()
    for i, byte in enumerate(plain):
        if i % 2 == 0:
            state = (state * 214013 + 2531011) & 0xFFFFFFFF
            bits = state >> 16
        mask = bits & 0xFF
        bits >>= 8
        previous = (byte ^ salt ^ (previous + 3) ^ mask) & 0xFF
        out.append(previous)
    return bytes(out)


data = bytearray(struct.pack("<h", len(KEY) ^ -2115) + KEY)
for n, id in enumerate(ids):
    position = id ^ -1857876332
    text = chr(0x2460 + n).encode("utf-16-le")
    entry = struct.pack("<i", len(text) ^ position ^ 116102983) + encipher(KEY, text)
    data.extend(b"\0" * (position + len(entry) - len(data)))
    data[position:position + len(entry)] = entry
with open(os.path.join(here, "strings.bin"), "wb") as f:
    f.write(data)
print(len(ids), "placeholders,", len(data), "bytes")
