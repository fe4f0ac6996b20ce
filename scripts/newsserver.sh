#!/bin/bash
# Starts the news server the program and its tests talk to: INN (Debian's inn2) on 127.0.0.1, port
# $NNTP_PORT (default 11119), with the group $NNTP_GROUP (default alt.binaries.test.zalrador) holding a few posted
# articles: text messages, a yEnc file in three parts, a one-part yEnc file with a wrong CRC32 and
# a UU-encoded file. Idempotent; runs as root. Assumes inn2 is installed (its setup may have failed
# on a host without a domain name: this script completes it).
set -e
PORT="${NNTP_PORT:-11119}"
GROUP="${NNTP_GROUP:-alt.binaries.test.zalrador}"
CONF=/etc/news/inn.conf
BIN=/usr/lib/news/bin

setconf() { # key value
	if grep -qE "^#?$1:" "$CONF"; then
		sed -i -E "s|^#?$1:.*|$1:  $2|" "$CONF"
	else
		echo "$1:  $2" >> "$CONF"
	fi
}

# inn.conf: a domain (innconfval and innd need a full host name), loopback only, our port.
setconf domain localdomain
setconf pathhost zalrador-test.localdomain
setconf bindaddress 127.0.0.1
setconf port "$PORT"
setconf server 127.0.0.1
setconf artcutoff 0
# Readers are served whatever the machine's load (a build beside it must not turn them away).
setconf nnrpdloadlimit 0

# Finish the package's setup if it stopped for want of a domain.
if ! dpkg-query -W -f='${Status}' inn2 2>/dev/null | grep -q "install ok installed"; then
	DEBIAN_FRONTEND=noninteractive dpkg --configure -a || true
fi

# Start innd unless it already answers on the port.
up() { python3 - "$PORT" <<'PY'
import socket, sys
try:
    s = socket.create_connection(("127.0.0.1", int(sys.argv[1])), 2)
    sys.exit(0 if s.recv(200).startswith(b"20") else 1)
except Exception:
    sys.exit(1)
PY
}
if ! up; then
	pid=/run/news/innd.pid
	[ -f $pid ] && ! kill -0 "$(cat $pid)" 2>/dev/null && rm -f $pid
	mkdir -p /run/news && chown news:news /run/news
	su news -s /bin/sh -c "$BIN/rc.news" >/dev/null 2>&1 || true
	for i in $(seq 1 30); do up && break; sleep 1; done
	up || { echo "newsserver: innd did not start on port $PORT" >&2; tail -20 /var/log/news/news.err >&2 2>/dev/null; exit 1; }
fi

# The group, then the articles (fixed message IDs: the server refuses repeats, so a second run
# posts nothing new).
if ! grep -q "^$GROUP " /var/lib/news/active; then
	su news -s /bin/sh -c "$BIN/ctlinnd -s newgroup $GROUP y zalrador"
fi

python3 - "$PORT" "$GROUP" <<'PY'
import socket, sys, zlib, binascii, email.utils

port, group = int(sys.argv[1]), sys.argv[2]

def yenc(data):
    out = bytearray()
    col = 0
    for b in data:
        c = (b + 42) & 0xFF
        if c in (0, 10, 13, 61) or (col == 0 and c in (9, 32, 46)):
            out += bytes([61, (c + 64) & 0xFF]); col += 2
        else:
            out.append(c); col += 1
        if col >= 128:
            out += b"\r\n"; col = 0
    return bytes(out)

def yenc_parts(name, data, parts):
    size = len(data)
    step = (size + parts - 1) // parts
    ret = []
    for p in range(parts):
        chunk = data[p * step:(p + 1) * step]
        begin, end = p * step + 1, p * step + len(chunk)
        body = (b"=ybegin part=%d total=%d line=128 size=%d name=%s\r\n" % (p + 1, parts, size, name.encode())
                + b"=ypart begin=%d end=%d\r\n" % (begin, end)
                + yenc(chunk) + b"\r\n"
                + b"=yend size=%d part=%d pcrc32=%08x crc32=%08x\r\n" % (len(chunk), p + 1, zlib.crc32(chunk), zlib.crc32(data)))
        ret.append(body)
    return ret

def uu(name, data):
    body = b"begin 644 " + name.encode() + b"\r\n"
    for i in range(0, len(data), 45):
        body += binascii.b2a_uu(data[i:i + 45]).rstrip(b"\n") + b"\r\n"
    return body + b"`\r\nend\r\n"

# Test data: bytes covering every value, so every yEnc escape occurs.
data = bytes((i * 7 + i // 256) % 256 for i in range(3000))
articles = []
articles.append(("<zalrador-text-1@zalrador.test>", "Welcome to the test group", None,
                 b"Hello,\r\nthis is a text message of the test group.\r\n.leading dot line\r\n"))
articles.append(("<zalrador-text-2@zalrador.test>", "Re: Welcome to the test group", "<zalrador-text-1@zalrador.test>",
                 b"> this is a text message\r\nAnd this is the reply.\r\n"))
for i, body in enumerate(yenc_parts("testfile.bin", data, 3)):
    articles.append(("<zalrador-yenc-%d@zalrador.test>" % (i + 1),
                     '[1/1] - "testfile.bin" yEnc (%d/3) %d' % (i + 1, len(data)), None, body))
bad = yenc_parts("badcrc.bin", data[:500], 1)[0]
crc = b"%08x" % zlib.crc32(data[:500])
bad = bad.replace(b"pcrc32=" + crc, b"pcrc32=%08x" % (zlib.crc32(data[:500]) ^ 1))
articles.append(("<zalrador-badcrc@zalrador.test>", '"badcrc.bin" yEnc (1/1) 500', None, bad))
articles.append(("<zalrador-uu@zalrador.test>", 'UU file "uufile.bin"', None, uu("uufile.bin", data[:1000])))

s = socket.create_connection(("127.0.0.1", port), 10)
f = s.makefile("rb")
def line():
    return f.readline().decode("latin-1").rstrip("\r\n")
def cmd(c):
    s.sendall(c.encode("latin-1") + b"\r\n")
    return line()
if not line().startswith("20"):
    sys.exit("newsserver: no greeting")
cmd("MODE READER")
posted = 0
for mid, subject, ref, body in articles:
    r = cmd("STAT " + mid)
    if r.startswith("223"):
        continue
    r = cmd("POST")
    if not r.startswith("340"):
        sys.exit("newsserver: POST refused: " + r)
    head = ("From: Zalrador Test <test@zalrador.test>\r\nNewsgroups: %s\r\nSubject: %s\r\nMessage-ID: %s\r\nDate: %s\r\n"
            % (group, subject, mid, email.utils.formatdate()))
    if ref:
        head += "References: %s\r\n" % ref
    msg = head.encode("latin-1") + b"\r\n" + body
    lines = msg.split(b"\r\n")
    if lines[-1] == b"":
        lines = lines[:-1]
    out = b"".join((b"." + l if l.startswith(b".") else l) + b"\r\n" for l in lines) + b".\r\n"
    s.sendall(out)
    r = line()
    if not r.startswith("240"):
        sys.exit("newsserver: posting %s failed: %s" % (mid, r))
    posted += 1
cmd("QUIT")
print("newsserver: INN on 127.0.0.1:%d, group %s, %d new articles" % (port, group, posted))
PY
