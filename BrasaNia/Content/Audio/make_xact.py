#!/usr/bin/env python3
"""Writes the placeholder XACT files the game opens: global settings (ScrapforceAudio.xgs), a wave
bank holding one short silent wave (Wave Bank.xwb) and a sound bank with one cue per value of the
Sounds enum, each playing that wave (Sound Bank.xsb). Laid out the way MonoGame's AudioEngine,
WaveBank and SoundBank read them. Run it from any folder; it writes beside itself."""
import os, struct

HERE = os.path.dirname(os.path.abspath(__file__))
CUES = ['explosion_1', 'cannonfire_1', 'gunfire_1', 'gunfire_2', 'gunfire_3', 'gunfire_4',
        'hit_1', 'hit_2', 'hit_3', 'driving_1', 'driving_2', 'driving_3', 'hover_1', 'hover_2']
BANK_NAME = b'Wave Bank'
RATE = 22050
SILENCE = bytes(RATE // 10 * 2)       # 0.1 s of 16-bit mono silence
ZERO_DB = 180                         # the volume byte XACT reads as 0 dB

def write(name, data):
    with open(os.path.join(HERE, name), 'wb') as f:
        f.write(data)

def settings():
    categories = [b'Global', b'Default', b'Music']
    # (name, flags, initial, min, max); flags: 1 public, 2 read-only, 4 cue instance
    variables = [(b'SpeedOfSound', 1, 343.5, 0.0, 1000000.0),
                 (b'NumCueInstances', 7, 0.0, 0.0, 1024.0),
                 (b'AttackTime', 5, 0.0, 0.0, 80000.0),
                 (b'ReleaseTime', 5, 0.0, 0.0, 80000.0),
                 (b'Distance', 5, 0.0, 0.0, 1000000.0),
                 (b'DopplerPitchScalar', 5, 1.0, 0.0, 4.0),
                 (b'OrientationAngle', 5, 0.0, 0.0, 180.0)]
    header_size = 77
    cats = b''.join(struct.pack('<BHHBHBB', 255, 0, 0, 0, 0xFFFF, ZERO_DB, 0) for _ in categories)
    cat_names = b''.join(c + b'\0' for c in categories)
    vars_ = b''.join(struct.pack('<Bfff', f, i, lo, hi) for _, f, i, lo, hi in variables)
    var_names = b''.join(v[0] + b'\0' for v in variables)
    cats_at = header_size
    vars_at = cats_at + len(cats)
    cat_names_at = vars_at + len(vars_)
    var_names_at = cat_names_at + len(cat_names)
    header = b'XGSF' + struct.pack('<HHHIIB', 46, 46, 0, 0, 0, 1)
    header += struct.pack('<7H', len(categories), len(variables), 0, 0, 0, 0, 0)
    header += struct.pack('<11I', cats_at, vars_at, 0, 0, 0, 0, cat_names_at, var_names_at, 0, 0, 0)
    assert len(header) == header_size
    return header + cats + vars_ + cat_names + var_names

def wave_bank():
    header_size = 4 + 4 + 4 + 5 * 8
    data = struct.pack('<ii', 0, 1) + BANK_NAME.ljust(64, b'\0') + struct.pack('<iii', 24, 64, 4)
    fmt = 0 | (1 << 2) | (RATE << 5) | (2 << 23)    # PCM, mono, 22050 Hz, block align 2
    entry = struct.pack('<iiiiii', 0, fmt, 0, len(SILENCE), 0, 0)
    data_at = header_size
    entries_at = data_at + len(data)
    play_at = (entries_at + len(entry) + 3) // 4 * 4
    segments = [(data_at, len(data)), (entries_at, len(entry)), (0, 0), (0, 0), (play_at, len(SILENCE))]
    header = b'WBND' + struct.pack('<ii', 46, 44) + b''.join(struct.pack('<ii', o, n) for o, n in segments)
    body = header + data + entry
    return body + bytes(play_at - len(body)) + SILENCE

def sound_bank():
    header_size = 74
    names = b''.join(c.encode() + b'\0' for c in CUES)
    bank_names_at = header_size
    names_at = bank_names_at + 64
    cues_at = names_at + len(names)
    sound_at = cues_at + 5 * len(CUES)
    # simple sound: flags, category 1 (Default), volume, pitch, priority, entry length, track 0 of bank 0
    sound = struct.pack('<BHBhBHHB', 0, 1, ZERO_DB, 0, 0, 12, 0, 0)
    cues = b''.join(struct.pack('<BI', 4, sound_at) for _ in CUES)
    header = b'SDBK' + struct.pack('<HHHIIB', 43, 43, 0, 0, 0, 1)
    header += struct.pack('<HHHHBHHH', len(CUES), 0, 0, len(CUES), 1, 1, len(names), 0)
    header += struct.pack('<10I', cues_at, 0, names_at, 0, 0, 0, bank_names_at, 0, 0, 0)
    assert len(header) == header_size
    return header + BANK_NAME.ljust(64, b'\0') + names + cues + sound

write('ScrapforceAudio.xgs', settings())
write('Wave Bank.xwb', wave_bank())
write('Sound Bank.xsb', sound_bank())
