#!/usr/bin/env python3
"""A stand-in for the heat meter (the device itself), for tests and for trying the program
without the meter. It is NOT the meter's firmware and is not built with the program.

It opens one end of a socat pty pair and answers the Modbus RTU frames that
Common.ModBusBase.ModBus / SelbeMex.Protocol.MDEV.MDevProtocol send, computing every answer
from its state:
  - a 1 MiB flash image (4096 pages x 256 bytes): pages 0-63 header/settings, 64-1519 hour,
    1520-2607 day, 2608-2687 month, 2688-3775 result (256-byte records), 3776-3887 NS
    (16-byte slots), 3888-4095 events (32-byte slots); each archive is a ring with an erased
    (0xFF) gap;
  - a register array (2048 registers, low byte first in memory); registers 0-583 (the
    settings image) are the first 1168 bytes of the flash image; a write to registers 0-579
    recomputes the settings CRCs (block 164..1159 at register 580, all 0..1163 at 582).
Wire: 0x03 read, 0x10 write (registers high byte first on the wire), CRC-16 (0xFFFF, 0xA001,
low byte first), exception reply [addr][fn|0x80][code][crc].
Command block at register 1476: [u32 op][params]; op 25 = page read (after the 0x10 reply the
page's 256 bytes follow with no frame), 1 set clock, 2 clear archives, 21 reset settings to the
start image, 23 command 23 (acknowledged), 51 clock correction by i32 seconds.
Custom function 0x65: [addr][0x65][sub u16][p1][p2][n][n bytes][crc]; reply [addr][0x65][n][data][crc].
  sub 1 archive record: p1 request (1 first from date, 2 newest, 3 oldest, 4 next),
        p2 archive (0 events, 1 hour, 2 day, 3 month, 4 result, 5 NS), data [channel][8-byte date];
        errors: 0xFF empty/end, 0x16 archive number too large, 0x17 bad request, 0x1A no record.
  sub 2 status flag: p2 = flag number, reply u32 = bit of the u32 at register 1374.

Usage: meter.py --port /tmp/ttyB [--image flash.bin] [--regs regs.bin] [--set REG=U32 ...]
                [--fwdate 150619] [--address 1] [--fault-file PATH]
The fault file (read before each answer) may hold one word: crc (bad CRC), exception
(exception reply, code 0x04), silent (no answer); empty or absent = normal answers.
"""
import argparse
import os
import struct
import sys
import termios
import time
import tty

PAGES, PAGE = 4096, 256
NREGS = 2048
SETTINGS_REGS = 584
SETTINGS_CRC = 580         # block CRC (580) and full CRC (582), kept by the meter
CMD_BLOCK = 1476
CLOCK_REG = 1380          # struct tm: sec, min, hour, mday, mon (0-11), year (-1900), u32 each
FLAGS_REG = 1374
ARCHIVES = {              # type: (first page, last page, slot size, bytes sent)
    0: (3888, 4095, 32, 32),
    1: (64, 1519, 256, 248),
    2: (1520, 2607, 256, 248),
    3: (2608, 2687, 256, 248),
    4: (2688, 3775, 256, 248),
    5: (3776, 3887, 16, 16),
}


def crc16(data):
    crc = 0xFFFF
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return bytes((crc & 0xFF, crc >> 8))


def rec_time(rec):
    year, mon, day, hour, minute, sec = struct.unpack_from('<HBBBBH', rec, 0)
    return (year, mon, day, hour, minute, sec)


class Meter:
    def __init__(self, image, regs, address, fault_file):
        self.flash = bytearray(image)
        self.start_settings = bytes(self.flash[:SETTINGS_REGS * 2])
        self.regs = bytearray(regs)
        self.address = address
        self.fault_file = fault_file
        self.clock_offset = 0.0
        self.cursor = {}

    # registers 0-583 live in the flash image, the rest in the register array
    def reg_bytes(self, start, count):
        self.refresh_clock()
        out = bytearray()
        for r in range(start, start + count):
            src = self.flash if r < SETTINGS_REGS else self.regs
            out += src[2 * r:2 * r + 2]
        return out

    def set_reg_bytes(self, start, data):
        for i in range(len(data) // 2):
            r = start + i
            dst = self.flash if r < SETTINGS_REGS else self.regs
            dst[2 * r:2 * r + 2] = data[2 * i:2 * i + 2]

    def seal_settings(self):
        """The meter keeps its settings CRCs: block 164..1159 at register 580, all 0..1163 at 582."""
        self.flash[1160:1162] = crc16(self.flash[164:1160])
        self.flash[1164:1166] = crc16(self.flash[0:1164])

    def refresh_clock(self):
        t = time.localtime(time.time() + self.clock_offset)
        vals = (t.tm_sec, t.tm_min, t.tm_hour, t.tm_mday, t.tm_mon - 1, t.tm_year - 1900)
        struct.pack_into('<6I', self.regs, CLOCK_REG * 2, *vals)

    def fault(self):
        try:
            with open(self.fault_file) as f:
                return f.read().strip()
        except (OSError, TypeError):
            return ''

    # archives: ring of slots, erased slots are all 0xFF
    def ring(self, kind):
        first, last, size, _ = ARCHIVES[kind]
        base, end = first * PAGE, (last + 1) * PAGE
        slots = [(base + i * size) for i in range((end - base) // size)]
        filled = [not all(b == 0xFF for b in self.flash[a:a + size]) for a in slots]
        if not any(filled):
            return []
        n = len(slots)
        if all(filled):
            times = [rec_time(self.flash[a:a + 8]) for a in slots]
            start = times.index(min(times))
        else:
            gap = filled.index(False)
            start = next(i for i in range(gap, gap + n) if filled[i % n]) % n
        order = [(start + k) % n for k in range(n)]
        return [slots[i] for i in order if filled[i]]

    def archive(self, request, kind, date):
        if kind not in ARCHIVES:
            return None, 0x16
        if request not in (1, 2, 3, 4):
            return None, 0x17
        recs = self.ring(kind)
        if not recs:
            return None, 0xFF
        if request == 2:
            idx = len(recs) - 1
        elif request == 3:
            idx = 0
        elif request == 1:
            want = rec_time(date)
            idx = next((i for i, a in enumerate(recs) if rec_time(self.flash[a:a + 8]) >= want), None)
            if idx is None:
                return None, 0xFF
        else:
            cur = self.cursor.get(kind)
            if cur is None or cur not in recs:
                return None, 0x1A
            idx = recs.index(cur) + 1
            if idx >= len(recs):
                return None, 0xFF
        self.cursor[kind] = recs[idx]
        a, send = recs[idx], ARCHIVES[kind][3]
        return bytes(self.flash[a:a + send]), 0

    def command(self):
        op, = struct.unpack_from('<I', self.regs, CMD_BLOCK * 2)
        p = bytes(self.regs[CMD_BLOCK * 2 + 4:CMD_BLOCK * 2 + 16])
        if op == 25:
            page, = struct.unpack_from('<I', p, 0)
            return bytes(self.flash[page * PAGE:(page + 1) * PAGE]) if page < PAGES else b''
        if op == 1:
            y, mo, d, h, mi, s = rec_time(p)
            target = time.mktime((y, mo, d, h, mi, s, 0, 0, -1))
            self.clock_offset = target - time.time()
        elif op == 2:
            for kind, (first, last, _, _) in ARCHIVES.items():
                self.flash[first * PAGE:(last + 1) * PAGE] = b'\xff' * ((last + 1 - first) * PAGE)
            self.cursor.clear()
        elif op == 21:
            self.flash[:len(self.start_settings)] = self.start_settings
        elif op == 51:
            self.clock_offset += struct.unpack_from('<i', p, 0)[0]
        return b''

    def answer(self, frame):
        """Returns (reply bytes, raw bytes sent after the reply)."""
        addr, fn = frame[0], frame[1]
        if fn == 0x03:
            start, count = struct.unpack_from('>HH', frame, 2)
            if start + count > NREGS or count == 0 or count > 125:
                return self.exc(fn, 0x02), b''
            data = self.reg_bytes(start, count)
            wire = bytearray()
            for i in range(count):
                wire += bytes((data[2 * i + 1], data[2 * i]))
            return self.frame(bytes((addr, fn, len(wire))) + wire), b''
        if fn == 0x10:
            start, count = struct.unpack_from('>HH', frame, 2)
            if start + count > NREGS:
                return self.exc(fn, 0x02), b''
            wire = frame[7:7 + 2 * count]
            mem = bytearray()
            for i in range(count):
                mem += bytes((wire[2 * i + 1], wire[2 * i]))
            self.set_reg_bytes(start, mem)
            if start < SETTINGS_CRC:
                self.seal_settings()
            raw = b''
            if start <= CMD_BLOCK < start + count:
                raw = self.command()
            return self.frame(frame[:6]), raw
        if fn == 0x65:
            sub, = struct.unpack_from('>H', frame, 2)
            p1, p2, n = frame[4], frame[5], frame[6]
            data = frame[7:7 + n]
            if sub == 1:
                rec, status = self.archive(p1, p2, data[1:9])
                if status:
                    return self.exc(fn, status), b''
                return self.frame(bytes((addr, fn, len(rec))) + rec), b''
            if sub == 2:
                flags, = struct.unpack_from('<I', self.regs, FLAGS_REG * 2)
                val = struct.pack('<I', (flags >> p2) & 1 if p2 < 32 else 0)
                return self.frame(bytes((addr, fn, 4)) + val), b''
            return self.exc(fn, 0x01), b''
        return self.exc(fn, 0x01), b''

    def exc(self, fn, code):
        return self.frame(bytes((self.address, fn | 0x80, code)))

    @staticmethod
    def frame(body):
        return body + crc16(body)


def request_length(buf):
    """Length of a request frame from its first bytes, or None if more bytes are needed."""
    if len(buf) < 2:
        return None
    fn = buf[1]
    if fn == 0x03:
        return 8
    if fn in (0x10, 0x65):
        return 9 + buf[6] if len(buf) >= 7 else None
    return 8


def main():
    ap = argparse.ArgumentParser(description='Stand-in for the heat meter on a pty.')
    ap.add_argument('--port', required=True, help='pty path, e.g. /tmp/ttyB')
    ap.add_argument('--image', help='1 MiB flash image file (default: all 0xFF)')
    ap.add_argument('--regs', help='register file, 4096 bytes (default: zeros)')
    ap.add_argument('--set', action='append', default=[], help='REG=U32 sets a 32-bit value at a register')
    ap.add_argument('--fwdate', type=int, help='firmware date DDMMYY at register 1606 (v1: 261217..311220, v2: 10522..20323)')
    ap.add_argument('--address', type=int, default=1)
    ap.add_argument('--fault-file', help='file with crc / exception / silent to make the meter misbehave')
    a = ap.parse_args()

    image = bytearray(b'\xff' * (PAGES * PAGE))
    if a.image:
        with open(a.image, 'rb') as f:
            data = f.read()
        image[:len(data)] = data[:len(image)]
    regs = bytearray(NREGS * 2)
    if a.regs:
        with open(a.regs, 'rb') as f:
            data = f.read()
        regs[:len(data)] = data[:len(regs)]
    for item in a.set:
        reg, val = item.split('=')
        # registers 0-583 live in the flash image (see Meter.reg_bytes)
        struct.pack_into('<I', image if int(reg) < SETTINGS_REGS else regs, int(reg) * 2, int(val, 0) & 0xFFFFFFFF)
    if a.fwdate is not None:
        struct.pack_into('<I', regs, 1606 * 2, a.fwdate)
    meter = Meter(image, regs, a.address, a.fault_file)

    fd = os.open(a.port, os.O_RDWR | os.O_NOCTTY)
    tty.setraw(fd)
    attrs = termios.tcgetattr(fd)
    attrs[3] &= ~termios.ECHO
    termios.tcsetattr(fd, termios.TCSANOW, attrs)
    print('meter: listening on', a.port, flush=True)
    buf = bytearray()
    while True:
        chunk = os.read(fd, 512)
        if not chunk:
            time.sleep(0.01)
            continue
        buf += chunk
        while True:
            need = request_length(buf)
            if need is None or len(buf) < need:
                break
            frame, buf = bytes(buf[:need]), buf[need:]
            if frame[0] != meter.address:
                continue
            fault = meter.fault()
            if frame[-2:] != crc16(frame[:-2]):
                os.write(fd, meter.exc(frame[1], 0x19))
                continue
            if fault == 'silent':
                continue
            if fault == 'exception':
                os.write(fd, meter.exc(frame[1], 0x04))
                continue
            reply, raw = meter.answer(frame)
            if fault == 'crc':
                reply = reply[:-1] + bytes(((reply[-1] ^ 0xFF),))
            os.write(fd, reply + raw)


if __name__ == '__main__':
    sys.exit(main())
