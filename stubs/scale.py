#!/usr/bin/env python3
# Stand-in for a CAS AP ver. M scale on a pseudo-terminal: prints its port, answers ENQ and DC1;
# each line of standard input ("S + 1.234") is what lies on it.
import os, select, tty

master, port = os.openpty()
tty.setraw(port)
print(os.ttyname(port), flush=True)
load = "S + 0.000"
while True:
    for fd in select.select([0, master], [], [])[0]:
        data = os.read(fd, 1000)
        if fd == 0:
            if not data:
                raise SystemExit
            load = data.decode().split("\n")[-2]
            continue
        for byte in data:
            if byte == 5:
                os.write(master, b"\x06")
            elif byte == 0x11:
                sta, sign, kg = load.split()
                body = (sta + sign.replace("+", " ") + kg.rjust(6) + "kg").encode()
                bcc = 0
                for b in body: bcc ^= b
                os.write(master, b"\x01\x02" + body + bytes([bcc, 3, 4]))
