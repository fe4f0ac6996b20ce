#!/usr/bin/env python3
"""Stand-in for the provider's service that the program's RpcClient talks to.

The provider's own server cannot be had, so this small program answers RpcClient's calls on
a loopback port. It does the work from what it holds: it indexes the groups of an NNTP news
server (INN, started by scripts/newsserver.sh) into files and threads, and answers group
threads, files, search, NFO files and thumbnails from that index; it keeps comments, ratings,
chat lines, file transfers, watch lists, uploads, releases and an action log in memory.
Sign-in is a plain stand-in: the accounts are the login:password pairs given with --account.
Whatever the account status says of payment, subscription, trial or expiry answers unpaid,
no trial account is granted, no release passes without the release password given to it, and
no key is made.

Wire format (both ways): typed values, each a one-byte tag and its data in network byte order:
'B' bool (1 byte), 'I' int32, 'L' int64, 'D' double, 'S' string (int32 length, -1 = null,
UTF-8), 'Y' bytes (int32 length, -1 = null), 'E' end of the request. A request is S name,
B anonymous, [S login, S password when not anonymous], the arguments, E. The answer is I status
(0 = ok, else followed by S message) and the results.

Usage: rpcserver.py --port PORT [--nntp HOST:PORT] [--nntp-user U --nntp-pass P]
                    [--account LOGIN:PASSWORD[:admin]]... [--release-password PW]
                    [--upload-website NAME|LINK|CATEGORY|LANGUAGE]... [--group-category GROUP|ID[,ID]...]...

Upload websites: the file hosts whose links uploads are accepted from (GetUploadWebsites), one
--upload-website each (CATEGORY and LANGUAGE may be empty: every language). Without any, the
plain default list DEFAULT_UPLOAD_WEBSITES below: hoster.example and files.example, category
"files", every language. Websites users suggest go to the wish list (AddUploadWishlist), which
administrators read and clear (QueryUploadWishlist, DeleteUploadWishlist).

Group categories: the provider's preset categories (PresetGroupCategory IDs of the program: 15
video, 14 music, 16 software, ...) the group list gives a group, one --group-category each; an
upload is filed under a group of its category. Without any, DEFAULT_GROUP_CATEGORIES below: the
test group ($NNTP_GROUP, default alt.binaries.test.zalrador) in category 15, video.
"""

import argparse
import io
import os
import queue
import random
import re
import socket
import socketserver
import struct
import sys
import threading
import time
import zlib
from email.utils import parsedate_to_datetime

VERSION = "rpcserver stand-in 1.0"

# Status codes of account checks (AccountStatusEnum of the program).
ACC_NOT_EXISTS = 1
ACC_PASSWORD_INCORRECT = 2
ACC_TRIAL_EXPIRED = 7

# Error codes of calls.
ERR_GENERAL = 1
ERR_LOGIN = 2
ERR_NOT_ALLOWED = 3
ERR_UNKNOWN_CALL = 4

# Chat message types (ChatMessage.MessageTypeEnum of the program).
MSG_MESSAGE, MSG_USER_ENTER, MSG_USER_LEAVE, MSG_USER_LIST, MSG_PING = 1, 2, 3, 4, 5
MSG_PRIVATE, MSG_BANNED, MSG_BAN_VOTE, MSG_COMMENT, MSG_FILETRANSFER = 7, 8, 9, 10, 11
MSG_NICK_CHANGED, MSG_RENAME, MSG_NOTIFY = 14, 15, 16
MSG_WELCOME = 12

# File transfer codes (ChatFileSender / ChatFileReceiver of the program).
SEND_ERROR, SEND_NOTFOUND_USER, SEND_REQUEST_DATA, SEND_FINISHED = 1, 4, 7, 9
RECV_RECEIVING, RECV_CANCELLED = 1, 2
RECV_SEND_FILEPART, RECV_FILE_COMPLETE = 8, 9
CHUNK = 0x10000

IMAGE_EXT = (".jpg", ".jpeg", ".png", ".gif", ".bmp")
AUDIO_EXT = (".mp3", ".flac", ".ogg", ".wav", ".m4a", ".wma")
VIDEO_EXT = (".avi", ".mkv", ".mp4", ".mpg", ".mpeg", ".wmv")
ARCHIVE_EXT = (".rar", ".zip", ".7z")
# Server categories (ServerCategory codes) as the file types they hold; ALL (the empty code) and a
# code not listed (a watch's "other") hold every file.
CATEGORY_EXT = {"ALL": None, "MOVIE": VIDEO_EXT, "MUSIC": AUDIO_EXT, "EROTIC": IMAGE_EXT,
                "GAME": ARCHIVE_EXT + (".iso",), "APP": ARCHIVE_EXT + (".exe", ".iso"),
                "BOOK": (".pdf", ".epub", ".txt", ".nfo")}
THREAD_IMAGE, THREAD_AUDIO, THREAD_VIDEO, THREAD_COMPRESSED, THREAD_PAR = 1, 2, 3, 4, 1024

# The upload websites accepted when no --upload-website is given (NAME|LINK|CATEGORY|LANGUAGE).
DEFAULT_UPLOAD_WEBSITES = ["Example hoster|http://hoster.example/|files|", "Example files|http://files.example/|files|"]
# The preset categories of groups when no --group-category is given (GROUP|ID[,ID]).
DEFAULT_GROUP_CATEGORIES = [os.environ.get("NNTP_GROUP", "alt.binaries.test.zalrador") + "|15"]

LOG = []
LOG_COND = threading.Condition()


def log(message, error=None):
    """Keeps a line of the server's log (sent by GetLog) and prints it."""
    with LOG_COND:
        LOG.append((message, error))
        del LOG[:-1000]
        LOG_COND.notify_all()
    print(message if error is None else message + ": " + error, file=sys.stderr, flush=True)


class RpcError(Exception):
    def __init__(self, code, message):
        Exception.__init__(self, message)
        self.code = code


# --------------------------------------------------------------------------------------------
# Wire
# --------------------------------------------------------------------------------------------

class Wire:
    def __init__(self, sock):
        self.sock = sock
        self.rfile = sock.makefile("rb")
        self.out = io.BytesIO()
        self.lock = threading.Lock()

    def _read(self, n):
        data = self.rfile.read(n)
        if data is None or len(data) < n:
            raise EOFError()
        return data

    def tag(self):
        b = self.rfile.read(1)
        if not b:
            raise EOFError()
        return chr(b[0])

    def value(self, tag):
        if tag == "B":
            return self._read(1)[0] != 0
        if tag == "I":
            return struct.unpack(">i", self._read(4))[0]
        if tag == "L":
            return struct.unpack(">q", self._read(8))[0]
        if tag == "D":
            return struct.unpack(">d", self._read(8))[0]
        if tag in "SY":
            n = struct.unpack(">i", self._read(4))[0]
            if n < 0:
                return None
            data = self._read(n)
            return data.decode("utf-8") if tag == "S" else data
        raise RpcError(ERR_GENERAL, "protocol error: tag %r" % tag)

    def get(self, expect):
        t = self.tag()
        if t != expect:
            raise RpcError(ERR_GENERAL, "protocol error: expected %r, got %r" % (expect, t))
        return self.value(t)

    def b(self, v):
        self.out.write(b"B" + bytes([1 if v else 0]))

    def i(self, v):
        self.out.write(b"I" + struct.pack(">i", int(v)))

    def l(self, v):
        self.out.write(b"L" + struct.pack(">q", int(v)))

    def s(self, v):
        if v is None:
            self.out.write(b"S" + struct.pack(">i", -1))
        else:
            data = v.encode("utf-8")
            self.out.write(b"S" + struct.pack(">i", len(data)) + data)

    def y(self, v):
        if v is None:
            self.out.write(b"Y" + struct.pack(">i", -1))
        else:
            self.out.write(b"Y" + struct.pack(">i", len(v)) + v)

    def flush(self):
        data = self.out.getvalue()
        self.out = io.BytesIO()
        with self.lock:
            self.sock.sendall(data)


class Request:
    """One call: its name, the caller's account (None when anonymous) and its arguments."""

    def __init__(self, name, login, args):
        self.name = name
        self.login = login
        self.args = list(args)

    def next(self):
        if not self.args:
            raise RpcError(ERR_GENERAL, "%s: too few arguments" % self.name)
        return self.args.pop(0)

    def longs(self):
        return [self.next() for _ in range(self.next())]

    def strings(self):
        return [self.next() for _ in range(self.next())]


# --------------------------------------------------------------------------------------------
# NNTP index
# --------------------------------------------------------------------------------------------

class Nntp:
    """A minimal NNTP reader: LIST, GROUP, OVER/XOVER and BODY."""

    def __init__(self, host, port, user=None, password=None):
        self.sock = socket.create_connection((host, port), timeout=30)
        self.f = self.sock.makefile("rb")
        self._reply()
        if user:
            code, _ = self.cmd("AUTHINFO USER " + user, ok=("281", "381"))
            if code == "381":
                self.cmd("AUTHINFO PASS " + (password or ""), ok=("281",))
        try:
            self.cmd("MODE READER", ok=("200", "201"))
        except RpcError:
            pass

    def _reply(self):
        line = self.f.readline().decode("utf-8", "replace").rstrip("\r\n")
        return line[:3], line

    def cmd(self, command, ok):
        self.sock.sendall(command.encode("utf-8") + b"\r\n")
        code, line = self._reply()
        if code not in ok:
            raise RpcError(ERR_GENERAL, "news server: %s -> %s" % (command.split()[0], line))
        return code, line

    def lines(self):
        out = []
        while True:
            raw = self.f.readline()
            if not raw:
                raise EOFError()
            raw = raw.rstrip(b"\r\n")
            if raw == b".":
                return out
            if raw.startswith(b".."):
                raw = raw[1:]
            out.append(raw)

    def groups(self):
        self.cmd("LIST ACTIVE", ok=("215",))
        return [l.decode("utf-8", "replace").split()[0] for l in self.lines() if l.strip()]

    def group(self, name):
        _, line = self.cmd("GROUP " + name, ok=("211",))
        parts = line.split()
        return int(parts[2]), int(parts[3])

    def over(self, first, last):
        try:
            self.cmd("OVER %d-%d" % (first, last), ok=("224",))
        except RpcError:
            self.cmd("XOVER %d-%d" % (first, last), ok=("224",))
        return [l.decode("utf-8", "replace").split("\t") for l in self.lines()]

    def body(self, message_id):
        self.cmd("BODY " + message_id, ok=("222",))
        return self.lines()

    def close(self):
        try:
            self.sock.sendall(b"QUIT\r\n")
            self.sock.close()
        except OSError:
            pass


# The part counter of a subject, with the byte count yEnc posters may put after it.
PART_RE = re.compile(r"[\(\[](\d+)/(\d+)[\)\]](\s+\d+)?\s*$")
QUOTED_RE = re.compile(r'"([^"]+)"')
COUNTER_RE = re.compile(r"[\(\[]\s*\d+\s*/\s*\d+\s*[\)\]]")
YENC_RE = re.compile(r"\byEnc\b", re.I)
RE_RE = re.compile(r"^\s*(re|aw|fwd?)\s*:\s*", re.I)


def file_name_of(subject):
    m = QUOTED_RE.search(subject)
    return m.group(1) if m else None


def thread_title_of(subject):
    """The title that the files of one post share: the subject without the file name, part and
    file counters and reply prefixes."""
    m = PART_RE.search(subject)
    t = QUOTED_RE.sub("", subject[:m.start()] if m else subject)
    t = COUNTER_RE.sub("", t)
    t = YENC_RE.sub("", t)
    while RE_RE.match(t):
        t = RE_RE.sub("", t, count=1)
    t = re.sub(r"[\s\-]+$", "", re.sub(r"^[\s\-]+", "", t))
    t = re.sub(r"\s{2,}", " ", t)
    if not t:
        name = file_name_of(subject)
        t = os.path.splitext(name)[0] if name else subject.strip()
    return t


def words(text):
    return [w for w in re.split(r"[^\w]+", (text or "").lower()) if w]


def millis_of(date):
    try:
        return int(parsedate_to_datetime(date).timestamp() * 1000)
    except (TypeError, ValueError, IndexError):
        return 0


def yenc_decode(lines):
    out = bytearray()
    for raw in lines:
        if raw.startswith(b"=ybegin") or raw.startswith(b"=ypart") or raw.startswith(b"=yend"):
            continue
        esc = False
        for c in raw:
            if esc:
                out.append((c - 106) & 0xFF)
                esc = False
            elif c == 0x3D:
                esc = True
            else:
                out.append((c - 42) & 0xFF)
    return bytes(out)


def image_size(data):
    """Width and height of a PNG, GIF, BMP or JPEG image, or (0, 0)."""
    try:
        if data[:8] == b"\x89PNG\r\n\x1a\n":
            return struct.unpack(">II", data[16:24])
        if data[:6] in (b"GIF87a", b"GIF89a"):
            return struct.unpack("<HH", data[6:10])
        if data[:2] == b"BM":
            w, h = struct.unpack("<ii", data[18:26])
            return w, abs(h)
        if data[:2] == b"\xff\xd8":
            i = 2
            while i + 9 < len(data):
                if data[i] != 0xFF:
                    i += 1
                    continue
                marker = data[i + 1]
                seglen = struct.unpack(">H", data[i + 2:i + 4])[0]
                if marker in (0xC0, 0xC1, 0xC2, 0xC3, 0xC5, 0xC6, 0xC7, 0xC9, 0xCA, 0xCB, 0xCD, 0xCE, 0xCF):
                    h, w = struct.unpack(">HH", data[i + 5:i + 9])
                    return w, h
                i += 2 + seglen
    except struct.error:
        pass
    return 0, 0


class File:
    def __init__(self, fid, group, subject, author, date):
        self.id = fid
        self.group = group
        self.subject = subject
        self.author = author
        self.date = date
        self.total = 1
        self.parts = {}
        self.thread = None
        self.deleted = False
        self.name = file_name_of(subject)

    @property
    def size(self):
        return sum(p[1] for p in self.parts.values())

    @property
    def lname(self):
        return (self.name or self.subject).lower()


class Thread:
    def __init__(self, tid, group, title, author):
        self.id = tid
        self.group = group
        self.title = title
        self.author = author
        self.files = []
        self.deleted = False
        self.comments = []

    def live_files(self):
        return [f for f in self.files if not f.deleted]

    @property
    def first(self):
        return min([f.date for f in self.live_files()] or [0])

    @property
    def last(self):
        return max([f.date for f in self.live_files()] or [0])

    def rating(self):
        last = {}
        for c in self.comments:
            if c["rating"] >= 0:
                last[c["author"]] = c["rating"]
        return int(round(sum(last.values()) / len(last))) if last else -1

    def type(self):
        names = [f.lname for f in self.live_files()]
        t = 0
        for ext, kind in ((IMAGE_EXT, THREAD_IMAGE), (AUDIO_EXT, THREAD_AUDIO),
                          (VIDEO_EXT, THREAD_VIDEO), (ARCHIVE_EXT, THREAD_COMPRESSED)):
            if any(n.endswith(ext) for n in names):
                t = kind
        if any(n.endswith(".par2") or n.endswith(".par") for n in names):
            t |= THREAD_PAR
        return t


class Index:
    """Files and threads of the news server's groups, refreshed with the articles posted since
    the last look."""

    def __init__(self, nntp_addr, user, password):
        self.nntp_addr = nntp_addr
        self.user = user
        self.password = password
        self.lock = threading.RLock()
        self.files = {}
        self.threads = {}
        self.by_key = {}
        self.file_by_key = {}
        self.high = {}
        self.group_ids = {}
        self.thumbs = {}
        self.next_file = 1
        self.next_thread = 1

    def connect(self):
        host, port = self.nntp_addr.rsplit(":", 1)
        return Nntp(host, int(port), self.user, self.password)

    def refresh(self):
        with self.lock:
            try:
                n = self.connect()
            except (OSError, RpcError, EOFError) as e:
                log("news server not reachable", str(e))
                return
            try:
                for group in n.groups():
                    self.group_ids.setdefault(group, len(self.group_ids) + 1)
                    try:
                        first, last = n.group(group)
                    except RpcError:
                        continue
                    start = max(first, self.high.get(group, 0) + 1)
                    if last >= start:
                        for ov in n.over(start, last):
                            self.add(group, ov)
                        self.high[group] = last
            except (OSError, EOFError) as e:
                log("reading the news server failed", str(e))
            finally:
                n.close()

    def add(self, group, ov):
        if len(ov) < 7:
            return
        subject, author, date, msgid = ov[1], ov[2], ov[3], ov[4]
        try:
            size = int(ov[6])
        except ValueError:
            size = 0
        number, total = 1, 1
        m = PART_RE.search(subject)
        base = subject
        if m:
            number, total = int(m.group(1)), int(m.group(2))
            base = subject[:m.start()].rstrip()
        key = (group, author, base)
        f = self.file_by_key.get(key)
        if f is None:
            f = File(self.next_file, group, base, author, millis_of(date))
            self.next_file += 1
            f.total = total
            self.files[f.id] = f
            self.file_by_key[key] = f
            tkey = (group, author, thread_title_of(subject).lower())
            t = self.by_key.get(tkey)
            if t is None or t.deleted:
                t = Thread(self.next_thread, group, thread_title_of(subject), author)
                self.next_thread += 1
                self.threads[t.id] = t
                self.by_key[tkey] = t
            f.thread = t
            t.files.append(f)
        f.parts[number] = (msgid, size)

    def body(self, message_id):
        n = self.connect()
        try:
            return n.body(message_id)
        finally:
            n.close()

    def content(self, f):
        """The file's data, decoded from yEnc when it is posted so."""
        data = b""
        for number in sorted(f.parts):
            lines = self.body(f.parts[number][0])
            if any(l.startswith(b"=ybegin") for l in lines):
                data += yenc_decode(lines)
            else:
                data += b"\r\n".join(lines)
        return data

    def thumbnail(self, f):
        with self.lock:
            if f.id in self.thumbs:
                return self.thumbs[f.id]
        try:
            data = self.content(f)
        except (OSError, RpcError, EOFError) as e:
            log("thumbnail of file %d failed" % f.id, str(e))
            data = b""
        w, h = image_size(data)
        scale = min(1.0, 150.0 / max(w, h, 1))
        thumb = (data, w, h, max(1, int(w * scale)) if w else 0, max(1, int(h * scale)) if h else 0)
        with self.lock:
            self.thumbs[f.id] = thumb
        return thumb

    def live_threads(self, groups=None):
        return [t for t in self.threads.values()
                if not t.deleted and t.live_files() and (not groups or t.group in groups)]

    def live_files(self, groups=None):
        return [f for f in self.files.values()
                if not f.deleted and not f.thread.deleted and (not groups or f.group in groups)]

    def images(self, groups=None):
        return [f for f in self.live_files(groups) if f.lname.endswith(IMAGE_EXT)]


# --------------------------------------------------------------------------------------------
# Service state
# --------------------------------------------------------------------------------------------

class ChatClient:
    def __init__(self, wire, nickname, login, room):
        self.wire = wire
        self.nickname = nickname
        self.login = login
        self.room = room
        self.queue = queue.Queue()


class State:
    def __init__(self, args, index):
        self.lock = threading.RLock()
        self.index = index
        self.accounts = {}
        for a in args.account or []:
            parts = a.split(":")
            self.accounts[parts[0]] = {"password": parts[1] if len(parts) > 1 else "",
                                       "admin": len(parts) > 2 and parts[2] == "admin",
                                       "rename": True, "upload": True, "chat_ban": None,
                                       "id": len(self.accounts) + 1}
        self.release_password = args.release_password
        self.next_id = 1
        self.chat = []
        self.nick_owner = {}
        self.nick_token = {}
        self.chat_admins = set()
        self.welcome = {}
        self.bans = {}
        self.transfers = {}
        self.watches = {}
        self.watch_seen = {}
        self.watch_cfg = {}
        self.releases = []
        self.update_stats = {}
        self.actions = []
        self.uploads = {}
        self.wishlist = {}
        self.websites = [dict(zip(("name", "link", "category", "language"), (w.split("|") + ["", "", ""])[:4]))
                         for w in args.upload_website or DEFAULT_UPLOAD_WEBSITES]
        self.group_categories = {g: [int(c) for c in ids.split(",") if c] for g, _, ids in
                                 (x.partition("|") for x in args.group_category or DEFAULT_GROUP_CATEGORIES)}
        self.captchas = {}
        self.comment_bans = set()

    def new_id(self):
        with self.lock:
            self.next_id += 1
            return self.next_id

    def action(self, login, action, thread_id=0, file_id=0, group="", p1="", p2="", p3="", undo=None):
        acc = self.accounts.get(login) or {}
        a = {"id": self.new_id(), "action": action, "created": int(time.time() * 1000),
             "p1": p1, "p2": p2, "p3": p3, "thread": thread_id, "file": file_id,
             "group": self.index.group_ids.get(group, 0), "user": acc.get("id", 0),
             "undo": undo}
        with self.lock:
            self.actions.append(a)
        log("action %s by %s" % (action, login))

    def is_admin(self, login):
        return login in self.accounts and self.accounts[login]["admin"]

    def broadcast(self, room, msg, only=None):
        with self.lock:
            targets = [c for c in self.chat if c.room == room and (only is None or c.nickname == only)]
        for c in targets:
            c.queue.put(msg)
        return len(targets)


def chat_msg(mtype, user="", text="", room=0, admin=False, color=-1, **kw):
    m = {"type": mtype, "user": user, "admin": admin, "text": text, "room": room,
         "date": int(time.time() * 1000), "color": color, "thread": 0, "title": None,
         "cuser": None, "crating": -1, "ctext": None, "cid": 0, "vote": 0, "vuser": None,
         "vtime": 0, "users": None}
    m.update(kw)
    return m


# --------------------------------------------------------------------------------------------
# Writers of records (the order RpcClient reads them in)
# --------------------------------------------------------------------------------------------

def w_thread(w, t):
    files = t.live_files()
    nfo = any(f.lname.endswith(".nfo") for f in files)
    thumbs = any(f.lname.endswith(IMAGE_EXT) for f in files)
    w.l(t.id); w.s(t.title); w.s(str(t.id)); w.s(t.group)
    w.l(sum(f.size for f in files)); w.l(t.first); w.l(t.last)
    w.i(len(files)); w.i(len(t.comments)); w.i(t.rating()); w.i(t.type())
    w.b(nfo); w.b(thumbs); w.s(t.author)


def w_threads(w, threads):
    w.i(len(threads))
    for t in threads:
        w_thread(w, t)


def w_file(w, f):
    w.l(f.id); w.l(f.thread.id); w.s(f.subject); w.s(f.author); w.s(f.group); w.l(f.date)
    w.i(f.total); w.i(len(f.parts))
    for number in sorted(f.parts):
        w.i(number); w.s(f.parts[number][0]); w.l(f.parts[number][1])


def w_files(w, files):
    w.i(len(files))
    for f in files:
        w_file(w, f)


def w_comment(w, c):
    w.l(c["id"]); w.l(c["thread"]); w.s(c["author"]); w.s(c["text"]); w.i(c["rating"])
    w.i(c["audio"]); w.i(c["image"]); w.s(c["language"]); w.l(c["created"]); w.i(c["color"])


def w_chat(w, m):
    w.i(m["type"]); w.s(m["user"]); w.b(m["admin"]); w.s(m["text"]); w.l(m["room"])
    w.l(m["date"]); w.i(m["color"]); w.l(m["thread"]); w.s(m["title"]); w.s(m["cuser"])
    w.i(m["crating"]); w.s(m["ctext"]); w.l(m["cid"]); w.l(m["vote"]); w.s(m["vuser"])
    w.i(m["vtime"])
    users = m["users"]
    if users is None:
        w.i(-1)
    else:
        w.i(len(users))
        for nick, admin, known in users:
            w.s(nick); w.b(admin); w.b(known)


def w_thumbs(w, index, files, start, end):
    w.i(len(files))
    for f in files[max(0, start):max(0, end)]:
        data, ow, oh, tw, th = index.thumbnail(f)
        w.b(True)
        w_file(w, f)
        w.s(f.name or f.subject); w.s(f.thread.title)
        w.i(ow); w.i(oh); w.i(tw); w.i(th); w.y(data)
    w.b(False)


def w_watch(w, x):
    w.l(x["id"]); w.s(x["category"]); w.s(x["query"]); w.b(x["enabled"]); w.s(x["name"])
    w.l(x["valid"]); w.i(x["max"])


def w_release(w, r):
    w.b(True)
    w.s(r["version"]); w.i(r["variant"]); w.i(r["type"]); w.s(r["url"]); w.l(r["size"])
    w.s(r["older"]); w.l(r["created"]); w.l(r["modified"])


def w_upload(w, u):
    w.l(u["id"]); w.s(u["title"]); w.i(len(u["links"]))
    for link in u["links"]:
        w.s(link)
    w.s(u["author"]); w.s(u["comment"]); w.s(u["group"]); w.i(u["category"]); w.b(u["signature"])
    w.s(u["state"]); w.l(u["created"]); w.l(u["uploaded"]); w.l(u["thread"]); w.l(u["size"])
    w.i(u["flags"]); w.i(u["type"]); w.s(u["owner"]); w.i(u.get("rating", -1))


def version_tuple(v):
    try:
        return tuple(int(x) for x in (v or "").split("."))
    except ValueError:
        return ()


def match_all(text, query_words):
    tw = set(words(text))
    return all(q in tw or any(t.startswith(q) for t in tw) for q in query_words)


def match_any(text, query_words):
    tw = set(words(text))
    return any(q in tw for q in query_words)


# --------------------------------------------------------------------------------------------
# Calls
# --------------------------------------------------------------------------------------------

class Service:
    def __init__(self, state):
        self.st = state
        self.ix = state.index

    def need_login(self, req):
        if req.login is None:
            raise RpcError(ERR_LOGIN, "%s needs a signed-in account" % req.name)

    def need_admin(self, req):
        self.need_login(req)
        if not self.st.is_admin(req.login):
            raise RpcError(ERR_NOT_ALLOWED, "%s needs an administrator" % req.name)

    def thread(self, tid):
        t = self.ix.threads.get(tid)
        return t if t is not None and not t.deleted and t.live_files() else None

    # --- account and status -----------------------------------------------------------------
    def Test(self, w, req):
        w.i(0); w.i(0)

    def GetAccountStatus(self, w, req):
        w.i(0)
        if req.login is None or req.login not in self.st.accounts:
            w.i(ACC_NOT_EXISTS)
        elif req.bad_password:
            w.i(ACC_PASSWORD_INCORRECT)
        else:
            w.i(ACC_TRIAL_EXPIRED)  # the stand-in has no payment: every account is unpaid
        w.l(0); w.b(False)

    def GetCaptcha(self, w, req):
        key = req.next()
        code = "%06d" % random.randint(0, 999999)
        challenge = "%x" % zlib.crc32((str(key) + code).encode())
        with self.st.lock:
            self.st.captchas[challenge] = code
        log("captcha %s: %s" % (challenge, code))
        w.i(0); w.s(challenge); w.y(noise_png(code))

    def CreateTestAccount(self, w, req):
        email, challenge, response = req.next(), req.next(), req.next()
        with self.st.lock:
            code = self.st.captchas.pop(challenge, None)
        w.i(0)
        if code is None or code != (response or "").strip():
            w.s("error-captcha")
        else:
            w.s("error-no-trial: this service offers no trial accounts")

    def GetPublicKey(self, w, req):
        raise RpcError(ERR_NOT_ALLOWED, "this service has no key")

    def GetServerVersion(self, w, req):
        w.i(0); w.s(VERSION)

    def GetLog(self, w, req):
        self.need_admin(req)
        w.i(0)
        sent = 0
        while True:
            with LOG_COND:
                while sent >= len(LOG):
                    LOG_COND.wait(30)
                    if sent >= len(LOG):
                        break
                pending = LOG[sent:]
                sent = len(LOG)
            for message, error in pending:
                w.b(True); w.s(message); w.b(error is not None); w.s("error" if error else None)
                w.s(error); w.s(None)
            w.flush()

    # --- groups, threads and files ----------------------------------------------------------
    def GetGroupThreads(self, w, req):
        groups, position, offset, count, sort_date = req.strings(), req.next(), req.next(), req.next(), req.next()
        self.ix.refresh()
        threads = self.ix.live_threads(set(groups))
        if sort_date:
            threads.sort(key=lambda t: (t.last, t.id))
        else:
            threads.sort(key=lambda t: (t.rating(), t.last, t.id))
        n = len(threads)
        # every position the program sends counts the offset from the newest thread
        page = threads[max(0, n - offset - count):max(0, n - offset)]
        w.i(0); w.i(n); w_threads(w, page)

    def GetGroupList(self, w, req):
        self.ix.refresh()
        groups = sorted(self.ix.group_ids.items())
        w.i(0); w.i(len(groups))
        for name, gid in groups:
            files = self.ix.live_files({name})
            w.s(name); w.l(gid); w.i(len(files)); w.i(len(self.ix.live_threads({name})))
            w.i(sum(len(f.parts) for f in files)); w.b(bool(self.ix.images({name}))); w.b(True)
            w.l(max([f.date for f in files] or [0]))
            categories = self.st.group_categories.get(name, [])
            w.s("group"); w.i(len(categories))
            for c in categories:
                w.i(c)

    def GetGroupOverview(self, w, req):
        group = req.next()
        self.ix.refresh()
        w.i(0)
        w.i(len(self.ix.live_threads({group}))); w.i(len(self.ix.live_files({group})))
        w.b(bool(self.ix.images({group})))

    def GetGroupFiles(self, w, req):
        group, start, count = req.next(), req.next(), req.next()
        self.ix.refresh()
        files = sorted(self.ix.live_files({group}), key=lambda f: (-f.date, f.id))
        w.i(0); w.i(len(files)); w_files(w, files[start:start + count])

    def GetThreadFiles(self, w, req):
        tid = req.next()
        self.ix.refresh()
        t = self.thread(tid)
        w.i(0)
        if t is None:
            w.b(False); w_files(w, [])
            return
        w.b(True); w_thread(w, t); w_files(w, sorted(t.live_files(), key=lambda f: f.lname))

    def GetArticles(self, w, req):
        ids = req.longs()
        files = [self.ix.files[i] for i in ids if i in self.ix.files and not self.ix.files[i].deleted]
        w.i(0); w_files(w, files)

    def GarnefenExists(self, w, req):
        ids = req.longs()
        self.ix.refresh()
        w.i(0)
        for i in ids:
            w.b(self.thread(i) is not None)

    def GetSimilarGarnefens(self, w, req):
        tid, count, page = req.next(), req.next(), req.next()
        t = self.thread(tid)
        w.i(0)
        if t is None:
            w_threads(w, [])
            return
        mine = set(words(t.title))
        scored = []
        for o in self.ix.live_threads({t.group}):
            common = len(mine & set(words(o.title)))
            if o is not t and common:
                scored.append((-common, -o.last, o))
        scored.sort(key=lambda x: (x[0], x[1], x[2].id))
        start = max(0, page - 1) * count
        w_threads(w, [x[2] for x in scored[start:start + count]])

    def GetNfoFile(self, w, req):
        t = self.thread(req.next())
        nfo = [f for f in (t.live_files() if t else []) if f.lname.endswith(".nfo")]
        data = self.ix.content(nfo[0]) if nfo else None
        w.i(0); w.y(data)

    # --- search -----------------------------------------------------------------------------
    def SearchFiles(self, w, req):
        query, category, groups, binaries, headers = req.next(), req.next(), req.strings(), req.next(), req.next()
        self.ix.refresh()
        q = words(query)
        ext = CATEGORY_EXT.get(category or "ALL")
        files = [f for f in self.ix.live_files(set(groups)) if q and match_all(f.subject, q)
                 and (ext is None or f.lname.endswith(ext))]
        files.sort(key=lambda f: (-f.date, f.id))
        w.i(0); w_files(w, files[:1000])

    def SearchThreads(self, w, req):
        query, category, groups, erotic, sort_rating = req.next(), req.next(), req.strings(), req.next(), req.next()
        self.ix.refresh()
        q = words(query)
        ext = CATEGORY_EXT.get(category or "ALL")
        threads = [t for t in self.ix.live_threads(set(groups))
                   if ext is None or any(f.lname.endswith(ext) for f in t.live_files())]
        found = [t for t in threads if q and match_all(t.title + " " + " ".join(f.lname for f in t.live_files()), q)]
        relaxed = False
        if not found and q:
            found = [t for t in threads if match_any(t.title, q)]
            relaxed = bool(found)
        found.sort(key=(lambda t: (-t.rating(), -t.last)) if sort_rating else (lambda t: (-t.last, t.id)))
        w.i(0); w.b(relaxed); w_threads(w, found[:1000])

    def SearchThreadsContainingFile(self, w, req):
        fid = req.next()
        w.i(0)
        threads = list(self.ix.threads.values())
        found = []
        for n, t in enumerate(threads):
            if any(f.id == fid for f in t.files) and not t.deleted:
                found.append(t)
            if n % 100 == 0:
                w.b(True); w.i(n * 100 // max(1, len(threads))); w.s("%d / %d" % (n, len(threads)))
                w.flush()
        w.b(False); w_threads(w, found)

    # --- thumbnails -------------------------------------------------------------------------
    def GetThumbnailOverview(self, w, req):
        groups = req.strings()
        self.ix.refresh()
        days = {}
        for f in self.ix.images(set(groups)):
            day = int(time.strftime("%Y%m%d", time.gmtime(f.date / 1000))) if f.date else 0
            days.setdefault((self.ix.group_ids.get(f.group, 0), day), []).append(f.id)
        w.i(0); w.i(len(days))
        for (gid, day), ids in sorted(days.items()):
            w.l(gid); w.i(day); w.l(min(ids)); w.l(max(ids)); w.i(len(ids))

    def GetThumbnailsForGroup(self, w, req):
        groups, date, start, end = req.strings(), req.next(), req.next(), req.next()
        self.ix.refresh()
        files = self.ix.images(set(groups))
        if date > 0:
            files = [f for f in files if f.date and int(time.strftime("%Y%m%d", time.gmtime(f.date / 1000))) == date]
        files.sort(key=lambda f: (-f.date, f.id))
        w.i(0); w_thumbs(w, self.ix, files, start, end)

    def GetThumbnailsForThread(self, w, req):
        t, offset, count = self.thread(req.next()), req.next(), req.next()
        files = sorted([f for f in t.live_files() if f.lname.endswith(IMAGE_EXT)], key=lambda f: f.lname) if t else []
        w.i(0); w_thumbs(w, self.ix, files, offset, offset + count)

    def SearchThumbnails(self, w, req):
        query, start, end = req.next(), req.next(), req.next()
        self.ix.refresh()
        q = words(query)
        files = [f for f in self.ix.images() if q and match_all(f.subject + " " + f.thread.title, q)]
        files.sort(key=lambda f: (-f.date, f.id))
        w.i(0); w_thumbs(w, self.ix, files, start, end)

    # --- comments ---------------------------------------------------------------------------
    def GetComments(self, w, req):
        t = self.ix.threads.get(req.next())
        comments = list(t.comments) if t else []
        w.i(0); w.i(len(comments))
        for c in comments:
            w_comment(w, c)

    def CreateComment(self, w, req):
        self.need_login(req)
        tid, cid, author, text, rating, audio, image, language, color, to_chat, room = [req.next() for _ in range(11)]
        t = self.thread(tid)
        if t is None:
            raise RpcError(ERR_GENERAL, "no thread %d" % tid)
        if author in self.st.comment_bans:
            raise RpcError(ERR_NOT_ALLOWED, "%s may not write comments" % author)
        if to_chat:
            self.st.broadcast(room, chat_msg(MSG_COMMENT, author, text, room, color=color, thread=t.id,
                                             title=t.title, cuser=author, crating=rating, ctext=text, cid=cid))
            w.i(0); w.l(cid)
            return
        c = {"id": self.st.new_id(), "thread": tid, "author": author, "text": text, "rating": rating,
             "audio": audio, "image": image, "language": language,
             "created": int(time.time() * 1000), "color": color}
        with self.st.lock:
            t.comments.append(c)
        self.st.action(req.login, "comment", tid, 0, t.group, author, text or "", str(rating),
                       undo=lambda: t.comments.remove(c) if c in t.comments else None)
        w.i(0); w.l(c["id"])

    def find_comment(self, cid):
        for t in self.ix.threads.values():
            for c in t.comments:
                if c["id"] == cid:
                    return t, c
        raise RpcError(ERR_GENERAL, "no comment %d" % cid)

    def DeleteComment(self, w, req):
        self.need_admin(req)
        t, c = self.find_comment(req.next())
        with self.st.lock:
            t.comments.remove(c)
        self.st.action(req.login, "delete_comment", t.id, 0, t.group, c["author"], c["text"] or "",
                       undo=lambda: t.comments.append(c))
        w.i(0)

    def BanCommentAuthor(self, w, req):
        self.need_admin(req)
        t, c = self.find_comment(req.next())
        author = c["author"]
        with self.st.lock:
            self.st.comment_bans.add(author)
        self.st.action(req.login, "ban_comment_author", t.id, 0, t.group, author,
                       undo=lambda: self.st.comment_bans.discard(author))
        w.i(0)

    # --- chat -------------------------------------------------------------------------------
    def users_of(self, room):
        with self.st.lock:
            return [(c.nickname, c.nickname in self.st.chat_admins or self.st.is_admin(c.login),
                     c.nickname in self.st.nick_owner) for c in self.st.chat if c.room == room]

    def ChatReceive(self, w, req):
        nickname, room = req.next(), req.next()
        owner = self.st.nick_owner.get(nickname)
        if owner is not None and owner != req.login:
            raise RpcError(ERR_NOT_ALLOWED, "the nickname %s belongs to another account" % nickname)
        client = ChatClient(w, nickname, req.login, room)
        w.i(0); w.flush()
        admin = nickname in self.st.chat_admins or self.st.is_admin(req.login)
        self.st.broadcast(room, chat_msg(MSG_USER_ENTER, nickname, "", room, admin))
        with self.st.lock:
            self.st.chat.append(client)
        client.queue.put(chat_msg(MSG_USER_LIST, "", "", room, users=self.users_of(room)))
        if self.st.welcome.get(room):
            client.queue.put(chat_msg(MSG_WELCOME, "", self.st.welcome[room], room))
        try:
            while True:
                try:
                    m = client.queue.get(timeout=20)
                except queue.Empty:
                    m = chat_msg(MSG_PING, "", "", room)
                w_chat(w, m)
                w.flush()
        finally:
            with self.st.lock:
                self.st.chat.remove(client)
            self.st.broadcast(room, chat_msg(MSG_USER_LEAVE, client.nickname, "", room, admin))

    def banned(self, nickname, login):
        ban = self.st.bans.get(nickname) or (self.st.bans.get("login:" + login) if login else None)
        if ban and ban[0] > time.time() * 1000:
            return ban
        return None

    def ChatSendMessage(self, w, req):
        self.need_login(req)
        nickname, room, text, chatmod, color = [req.next() for _ in range(5)]
        ban = self.banned(nickname, req.login)
        w.i(0)
        if ban:
            w.b(True); w.l(ban[0]); w.s(ban[1])
            return
        admin = nickname in self.st.chat_admins or self.st.is_admin(req.login)
        self.st.broadcast(room, chat_msg(MSG_MESSAGE, nickname, text, room, admin, color))
        w.b(False)

    def ChatSendPrivateMessage(self, w, req):
        self.need_login(req)
        nickname, room, to, text = [req.next() for _ in range(4)]
        n = self.st.broadcast(room, chat_msg(MSG_PRIVATE, nickname, text, room), only=to)
        w.i(0); w.b(n > 0 and not self.banned(nickname, req.login))

    def ChatNotify(self, w, req):
        self.need_login(req)
        nickname, room, to = [req.next() for _ in range(3)]
        self.st.broadcast(room, chat_msg(MSG_NOTIFY, nickname, "", room), only=to)
        w.i(0)

    def ChatBanUser(self, w, req):
        self.need_login(req)
        nickname, days, comment, by_vote, silent = [req.next() for _ in range(5)]
        if not (self.st.is_admin(req.login) or by_vote):
            raise RpcError(ERR_NOT_ALLOWED, "only an administrator may ban")
        until = int((time.time() + days * 86400) * 1000)
        self.st.bans[nickname] = (until, comment)
        self.st.action(req.login, "ban_chat_user", p1=nickname, p2=str(days), p3=comment or "",
                       undo=lambda: self.st.bans.pop(nickname, None))
        if not silent:
            with self.st.lock:
                rooms = set(c.room for c in self.st.chat)
            for room in rooms:
                self.st.broadcast(room, chat_msg(MSG_BANNED, nickname, comment, room))
        w.i(0)

    def ChatBanVoteRequest(self, w, req):
        self.need_login(req)
        me, user, room = req.next(), req.next(), req.next()
        self.st.broadcast(room, chat_msg(MSG_BAN_VOTE, me, "", room, vote=self.st.new_id(), vuser=user, vtime=60))
        self.st.action(req.login, "request_ban", p1=me, p2=user)
        w.i(0)

    def ChatSetNickname(self, w, req):
        self.need_login(req)
        nickname, register = req.next(), req.next()
        with self.st.lock:
            owner = self.st.nick_owner.get(nickname)
            if owner is not None and owner != req.login:
                raise RpcError(ERR_NOT_ALLOWED, "the nickname %s is registered to another account" % nickname)
            for n, o in list(self.st.nick_owner.items()):
                if o == req.login:
                    del self.st.nick_owner[n]
            if register:
                self.st.nick_owner[nickname] = req.login
                token = "%08x" % random.getrandbits(32)
                self.st.nick_token[token] = nickname
                log("nickname %s registered to %s; token to free it: %s" % (nickname, req.login, token))
            renamed = [c for c in self.st.chat if c.login == req.login and c.nickname != nickname]
        for c in renamed:
            old, c.nickname = c.nickname, nickname
            self.st.broadcast(c.room, chat_msg(MSG_NICK_CHANGED, old, nickname, c.room))
            # the room's user lists follow: the old name leaves, the new one enters
            admin = nickname in self.st.chat_admins or self.st.is_admin(c.login)
            self.st.broadcast(c.room, chat_msg(MSG_USER_LEAVE, old, "", c.room, admin))
            self.st.broadcast(c.room, chat_msg(MSG_USER_ENTER, nickname, "", c.room, admin))
        w.i(0)

    def ChatUnregister(self, w, req):
        token, prefix = req.next(), req.next()
        with self.st.lock:
            nickname = self.st.nick_token.pop(token, None)
            if nickname is not None:
                self.st.nick_owner.pop(nickname, None)
        w.i(0); w.b(nickname is not None)

    def SetChatAdmin(self, w, req):
        self.need_admin(req)
        nickname = req.next()
        with self.st.lock:
            self.st.chat_admins.add(nickname)
        w.i(0); w.b(True)

    def ChatSetWelcome(self, w, req):
        self.need_admin(req)
        room, text = req.next(), req.next()
        with self.st.lock:
            old = self.st.welcome.get(room)
            self.st.welcome[room] = text
        self.st.action(req.login, "chat_set_welcome", p1=text or "",
                       undo=lambda: self.st.welcome.__setitem__(room, old))
        w.i(0)

    def ChatSendFile(self, w, req):
        to, room, name, size = req.next(), req.next(), req.next(), req.next()
        sender = self.find_nick(req.login) or req.login or "?"
        with self.st.lock:
            online = any(c.nickname == to and c.room == room for c in self.st.chat)
        w.i(0)
        if not online:
            w.i(SEND_NOTFOUND_USER); w.flush()
            return
        t = {"from": sender, "name": name, "size": size, "state": 0, "cond": threading.Condition(),
             "receiver": None, "done": False}
        with self.st.lock:
            self.st.transfers.setdefault(to, []).append(t)
        self.st.broadcast(room, chat_msg(MSG_FILETRANSFER, sender, name, room), only=to)
        with t["cond"]:
            deadline = time.time() + 300
            while t["state"] == 0 and time.time() < deadline:
                t["cond"].wait(1)
        if t["state"] != RECV_RECEIVING:
            w.i(SEND_ERROR); w.flush()
            return
        rw = t["receiver"]
        sent = 0
        try:
            while sent < size:
                w.i(SEND_REQUEST_DATA); w.i(CHUNK); w.i(1); w.flush()
                rw.i(RECV_SEND_FILEPART)
                while w.get("B"):
                    data = w.get("Y") or b""
                    sent += len(data)
                    rw.b(True); rw.y(data)
                rw.b(False); rw.flush()
            w.i(SEND_FINISHED); w.flush()
            rw.i(RECV_FILE_COMPLETE); rw.flush()
        finally:
            with t["cond"]:
                t["done"] = True
                t["cond"].notify_all()

    def find_nick(self, login):
        with self.st.lock:
            for c in self.st.chat:
                if c.login == login and login is not None:
                    return c.nickname
        return None

    def GetAcceptFile(self, w, req):
        nick = self.find_nick(req.login)
        with self.st.lock:
            pending = self.st.transfers.get(nick) or []
            t = pending.pop(0) if pending else None
        w.i(0)
        if t is None:
            w.b(False); w.flush()
            return
        w.b(True); w.s(t["name"]); w.l(t["size"]); w.s(t["from"]); w.flush()
        while True:
            state = w.get("I")
            if state in (RECV_RECEIVING, RECV_CANCELLED):
                break
        with t["cond"]:
            t["receiver"] = w
            t["state"] = state
            t["cond"].notify_all()
            while state == RECV_RECEIVING and not t["done"]:
                t["cond"].wait(1)

    # --- watch lists ------------------------------------------------------------------------
    def WatchList(self, w, req):
        self.need_login(req)
        items = list(self.st.watches.get(req.login, {}).values())
        w.i(0); w.i(len(items))
        for x in items:
            w_watch(w, x)

    def WatchSet(self, w, req):
        self.need_login(req)
        wid, category, query, enabled, name, valid, maxr = [req.next() for _ in range(7)]
        if wid <= 0:
            wid = self.st.new_id()
        with self.st.lock:
            self.st.watches.setdefault(req.login, {})[wid] = {
                "id": wid, "category": category, "query": query, "enabled": enabled,
                "name": name, "valid": valid, "max": maxr}
        w.i(0); w.l(wid)

    def WatchDelete(self, w, req):
        self.need_login(req)
        wid = req.next()
        with self.st.lock:
            self.st.watches.get(req.login, {}).pop(wid, None)
        w.i(0)

    def WatchResults(self, w, req):
        self.need_login(req)
        only_new, mark_seen = req.next(), req.next()
        self.ix.refresh()
        now = time.time() * 1000
        results = []
        for x in list(self.st.watches.get(req.login, {}).values()):
            if not x["enabled"] or (x["valid"] and x["valid"] < now):
                continue
            q = words(x["query"])
            seen = self.st.watch_seen.setdefault((req.login, x["id"]), set())
            found = [t for t in self.ix.live_threads() if q and match_all(t.title, q)]
            found.sort(key=lambda t: -t.last)
            if only_new:
                found = [t for t in found if t.id not in seen]
            found = found[:x["max"] if x["max"] > 0 else None]
            if mark_seen:
                seen.update(t.id for t in found)
            results += [(x, t) for t in found]
        w.i(0); w.i(len(results))
        for x, t in results:
            w_watch(w, x); w_thread(w, t)

    def WatchGetCfg(self, w, req):
        self.need_login(req)
        c = self.st.watch_cfg.get(req.login)
        w.i(0); w.b(c is not None)
        if c:
            w.b(c[0]); w.s(c[1]); w.b(c[2]); w.i(c[3]); w.s(c[4])

    def WatchSetCfg(self, w, req):
        self.need_login(req)
        self.st.watch_cfg[req.login] = [req.next() for _ in range(5)]
        w.i(0)

    # --- updates and releases ---------------------------------------------------------------
    def UpdateCheck(self, w, req):
        version, mode, beta = req.next(), req.next(), req.next()
        with self.st.lock:
            self.st.update_stats[version] = self.st.update_stats.get(version, 0) + 1
            mine = version_tuple(version)
            offers = [r for r in self.st.releases
                      if version_tuple(r["version"]) > mine and (beta or r["type"] == 0)
                      and (not r["older"] or mine < version_tuple(r["older"]))]
        offers.sort(key=lambda r: version_tuple(r["version"]))
        w.i(0)
        if offers:
            w_release(w, offers[-1])
        else:
            w.b(False)

    def GetReleaseSetup(self, w, req):
        version, variant = req.next(), req.next()
        with self.st.lock:
            found = [r for r in self.st.releases if r["version"] == version and r["variant"] == variant]
        if not found or not found[0].get("setup"):
            raise RpcError(ERR_GENERAL, "no setup for %s" % version)
        data = found[0]["setup"]
        w.i(0); w.l(len(data))
        for i in range(0, len(data), CHUNK):
            w.b(True); w.y(data[i:i + CHUNK])
            w.flush()
        w.b(False)

    def GetUpdateStat(self, w, req):
        with self.st.lock:
            stats = sorted(self.st.update_stats.items(), key=lambda x: -x[1])
        total = sum(c for _, c in stats) or 1
        w.i(0); w.i(len(stats))
        for version, count in stats:
            w.s(version); w.i(count); w.i(count * 100 // total)

    def release_pw(self, req):
        pw = req.next()
        if not self.st.release_password or pw != self.st.release_password:
            raise RpcError(ERR_NOT_ALLOWED, "wrong release password")

    def ReleaseList(self, w, req):
        self.release_pw(req)
        w.i(0); w.i(len(self.st.releases))
        for r in self.st.releases:
            w_release(w, r)

    def ReleaseUpdate(self, w, req):
        self.release_pw(req)
        r = dict(zip(("version", "variant", "type", "url", "size", "older", "created", "modified"),
                     [req.next() for _ in range(8)]))
        setup = req.next()
        now = int(time.time() * 1000)
        with self.st.lock:
            old = [x for x in self.st.releases if x["version"] == r["version"] and x["variant"] == r["variant"]]
            r["setup"] = setup if setup else (old[0].get("setup") if old else None)
            if r["setup"]:
                r["size"] = len(r["setup"])
            r["created"] = old[0]["created"] if old else now
            r["modified"] = now
            for x in old:
                self.st.releases.remove(x)
            self.st.releases.append(r)
        w.i(0)

    def ReleaseDelete(self, w, req):
        self.release_pw(req)
        version, variant = req.next(), req.next()
        with self.st.lock:
            self.st.releases = [x for x in self.st.releases if not (x["version"] == version and x["variant"] == variant)]
        w.i(0)

    # --- administration ---------------------------------------------------------------------
    def account_of(self, login):
        for name, a in self.st.accounts.items():
            if name == login or str(a["id"]) == login:
                return name, a
        raise RpcError(ERR_GENERAL, "no account %s" % login)

    def GetAccount(self, w, req):
        self.need_admin(req)
        login = req.next()
        # the admin accounts form asks for "next-" and the login: the account of that login
        login = login[5:] if login.lower().startswith("next-") else login
        w.i(0)
        if login not in self.st.accounts:
            w.b(False)
            return
        a = self.st.accounts[login]
        w.b(True); w.s(login); w.b(True); w.b(a["rename"]); w.b(True)
        w.b(bool(self.banned(login, login))); w.s("admin" if a["admin"] else "user")
        w.b(True); w.b(True); w.b(False); w.l(0); w.l(0); w.l(0); w.b(a["upload"]); w.i(0)

    def SetAccountAllowRename(self, w, req):
        self.need_admin(req)
        _, a = self.account_of(req.next())
        a["rename"] = req.next()
        w.i(0)

    def SetAccountUploadEnabled(self, w, req):
        self.need_admin(req)
        _, a = self.account_of(req.next())
        a["upload"] = req.next()
        w.i(0)

    def SetAccountRemoveChatBan(self, w, req):
        self.need_admin(req)
        login, _ = self.account_of(req.next())
        req.next()
        self.st.bans.pop(login, None)
        self.st.bans.pop("login:" + login, None)
        w.i(0)

    def GetActionLog(self, w, req):
        self.need_admin(req)
        with self.st.lock:
            items = list(self.st.actions)
        w.i(0); w.i(len(items))
        for a in items:
            w.l(a["id"]); w.s(a["action"]); w.l(a["created"]); w.s(a["p1"]); w.s(a["p2"]); w.s(a["p3"])
            w.l(a["thread"]); w.l(a["file"]); w.l(a["group"]); w.l(a["user"])
            w.s(" ".join(str(x) for x in (a["action"], a["p1"], a["p2"], a["p3"])))

    def DeleteActionLog(self, w, req):
        self.need_admin(req)
        with self.st.lock:
            self.st.actions = []
        w.i(0)

    def undo(self, pick):
        with self.st.lock:
            chosen = [a for a in self.st.actions if pick(a)]
            for a in chosen:
                self.st.actions.remove(a)
        for a in chosen:
            if a["undo"]:
                a["undo"]()

    def UndoActions(self, w, req):
        self.need_admin(req)
        ids = set(req.longs())
        self.undo(lambda a: a["id"] in ids)
        w.i(0)

    def UndoActionsForUser(self, w, req):
        self.need_admin(req)
        uid = req.next()
        self.undo(lambda a: a["user"] == uid)
        w.i(0)

    def set_deleted(self, items, value):
        for x in items:
            x.deleted = value

    def DeleteThreads(self, w, req):
        self.need_admin(req)
        threads = [self.ix.threads[i] for i in req.longs() if i in self.ix.threads]
        for t in threads:
            t.deleted = True
            self.st.action(req.login, "delete_thread", t.id, 0, t.group, t.title,
                           undo=lambda t=t: self.set_deleted([t], False))
        w.i(0)

    def DeleteFiles(self, w, req):
        self.need_admin(req)
        files = [self.ix.files[i] for i in req.longs() if i in self.ix.files]
        for f in files:
            f.deleted = True
            self.st.action(req.login, "delete_file", f.thread.id, f.id, f.group, f.subject,
                           undo=lambda f=f: self.set_deleted([f], False))
        w.i(0)

    def DeleteUploader(self, w, req):
        self.need_admin(req)
        poster = req.next()
        files = [f for f in self.ix.live_files() if f.author == poster]
        self.set_deleted(files, True)
        if files:
            self.st.action(req.login, "delete_uploader", p1=poster,
                           undo=lambda: self.set_deleted(files, False))
        w.i(0); w.s(poster if files else None)

    def RenameThread(self, w, req):
        self.need_login(req)
        t, title = self.thread(req.next()), req.next()
        if not self.st.accounts.get(req.login, {}).get("rename"):
            raise RpcError(ERR_NOT_ALLOWED, "renaming is not allowed for this account")
        if t is None or not title:
            raise RpcError(ERR_GENERAL, "no such thread or no title")
        old = t.title
        t.title = title
        self.st.action(req.login, "rename_thread", t.id, 0, t.group, old, title,
                       undo=lambda: setattr(t, "title", old))
        with self.st.lock:
            rooms = set(c.room for c in self.st.chat)
        for room in rooms:
            self.st.broadcast(room, chat_msg(MSG_RENAME, self.find_nick(req.login) or req.login, title, room,
                                             thread=t.id, title=title))
        w.i(0)

    def JoinThreads(self, w, req):
        self.need_login(req)
        threads = [t for t in (self.thread(i) for i in req.longs()) if t]
        title = req.next()
        if not self.st.accounts.get(req.login, {}).get("rename"):
            raise RpcError(ERR_NOT_ALLOWED, "renaming is not allowed for this account")
        if not threads:
            raise RpcError(ERR_GENERAL, "no threads to join")
        main = threads[0]
        with self.ix.lock:
            for t in threads[1:]:
                for f in t.files:
                    f.thread = main
                main.files += t.files
                t.files = []
            main.title = title
        self.st.action(req.login, "rename_thread", main.id, 0, main.group, title)
        w.i(0)

    def SplitThread(self, w, req):
        self.need_login(req)
        t = self.thread(req.next())
        ids = set(req.longs())
        title = req.next()
        if not self.st.accounts.get(req.login, {}).get("rename"):
            raise RpcError(ERR_NOT_ALLOWED, "renaming is not allowed for this account")
        if t is None:
            raise RpcError(ERR_GENERAL, "no such thread")
        with self.ix.lock:
            moved = [f for f in t.files if f.id in ids]
            n = Thread(self.ix.next_thread, t.group, title, t.author)
            self.ix.next_thread += 1
            self.ix.threads[n.id] = n
            for f in moved:
                t.files.remove(f)
                f.thread = n
            n.files = moved
        self.st.action(req.login, "rename_thread", n.id, 0, n.group, title)
        w.i(0)

    # --- uploads ----------------------------------------------------------------------------
    def upload_args(self, req):
        u = {"title": req.next(), "links": req.strings(), "author": req.next(), "comment": req.next(),
             "group": req.next(), "category": req.next(), "signature": req.next()}
        return u

    def CreateUpload(self, w, req):
        self.need_login(req)
        if not self.st.accounts[req.login]["upload"]:
            raise RpcError(ERR_NOT_ALLOWED, "uploads are disabled for this account")
        u = self.upload_args(req)
        u.update({"id": self.st.new_id(), "state": "waiting", "created": int(time.time() * 1000),
                  "uploaded": 0, "thread": 0, "size": 0, "flags": 0, "type": 0, "owner": req.login,
                  "log": ["created by %s" % req.login]})
        with self.st.lock:
            self.st.uploads[u["id"]] = u
        self.st.action(req.login, "new_upload", p1=u["title"])
        w.i(0); w.l(u["id"])

    def own_upload(self, req, uid):
        u = self.st.uploads.get(uid)
        if u is None:
            raise RpcError(ERR_GENERAL, "no upload %d" % uid)
        if u["owner"] != req.login and not self.st.is_admin(req.login):
            raise RpcError(ERR_NOT_ALLOWED, "not your upload")
        return u

    def UpdateUpload(self, w, req):
        self.need_login(req)
        u = self.own_upload(req, req.next())
        u.update(self.upload_args(req))
        u["log"].append("changed by %s" % req.login)
        w.i(0)

    def GetUploadList(self, w, req):
        kind, category, start, count = req.next(), req.next(), req.next(), req.next()
        with self.st.lock:
            items = [u for u in self.st.uploads.values() if u["state"] != "deleted"]
        if kind in ("", None):
            self.need_login(req)
            items = [u for u in items if u["owner"] == req.login]
        elif kind == "*":
            self.need_admin(req)
        elif kind not in ("latest", "best", "upload_best", "upload_newest"):
            items = [u for u in items if u["owner"] == kind or u["author"] == kind]
        if category:
            items = [u for u in items if u["category"] == category]
        if "best" in kind:
            items.sort(key=lambda u: (-self.upload_rating(u), -u["created"]))
        else:
            items.sort(key=lambda u: -u["created"])
        page = items[start:start + count] if count > 0 else items[start:]
        for u in page:
            u["rating"] = self.upload_rating(u)
        w.i(0); w.i(len(items)); w.i(len(page))
        for u in page:
            w_upload(w, u)

    def upload_rating(self, u):
        t = self.ix.threads.get(u["thread"])
        return t.rating() if t else -1

    def GetUploadNfo(self, w, req):
        u = self.st.uploads.get(req.next())
        w.i(0); w.s(u["comment"] if u else None)

    def GetUploadLog(self, w, req):
        self.need_login(req)
        u = self.own_upload(req, req.next())
        w.i(0); w.s("\n".join(u["log"]))

    def DeleteUploads(self, w, req):
        self.need_login(req)
        for uid in req.longs():
            u = self.own_upload(req, uid)
            u["state"] = "deleted"
            u["log"].append("deleted by %s" % req.login)
        w.i(0)

    def SetUploadState(self, w, req):
        self.need_admin(req)
        ids, state, param = req.longs(), req.next(), req.next()
        for uid in ids:
            u = self.own_upload(req, uid)
            u["state"] = state
            u["log"].append("state %s %s by %s" % (state, param or "", req.login))
        w.i(0)

    def ToggleAutoUpload(self, w, req):
        self.need_login(req)
        result = []
        for uid in req.longs():
            u = self.own_upload(req, uid)
            u["flags"] ^= 1
            result.append(u)
        w.i(0); w.i(len(result))
        for u in result:
            w_upload(w, u)

    def GetUploadWebsites(self, w, req):
        with self.st.lock:
            sites = list(self.st.websites)
        w.i(0); w.i(len(sites))
        for s in sites:
            w.s(s["name"]); w.s(s["link"]); w.s(s["category"]); w.s(s["language"])

    def AddUploadWishlist(self, w, req):
        x = {"id": self.st.new_id(), "link": req.next(), "email": req.next(), "comment": req.next()}
        with self.st.lock:
            self.st.wishlist[x["id"]] = x
        w.i(0); w.l(x["id"])

    def QueryUploadWishlist(self, w, req):
        self.need_admin(req)
        with self.st.lock:
            items = list(self.st.wishlist.values())
        w.i(0); w.i(len(items))
        for x in items:
            w.l(x["id"]); w.s(x["link"]); w.s(x["email"]); w.s(x["comment"])

    def DeleteUploadWishlist(self, w, req):
        self.need_admin(req)
        with self.st.lock:
            for i in req.longs():
                self.st.wishlist.pop(i, None)
        w.i(0)


def noise_png(code):
    """A small grey PNG whose rows are seeded from the code (a picture to show, not text)."""
    width, height = 120, 40
    rnd = random.Random(code)
    raw = b"".join(b"\x00" + bytes(rnd.randint(150, 255) for _ in range(width)) for _ in range(height))

    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data) & 0xFFFFFFFF)
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 0, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw)) + chunk(b"IEND", b""))


# --------------------------------------------------------------------------------------------
# Server
# --------------------------------------------------------------------------------------------

SERVICE = None


class Handler(socketserver.BaseRequestHandler):
    def handle(self):
        w = Wire(self.request)
        try:
            while True:
                try:
                    name = w.get("S")
                except EOFError:
                    return
                anonymous = w.get("B")
                login = password = None
                if not anonymous:
                    login, password = w.get("S"), w.get("S")
                args = []
                while True:
                    t = w.tag()
                    if t == "E":
                        break
                    args.append(w.value(t))
                req = Request(name, None, args)
                req.bad_password = False
                acc = SERVICE.st.accounts.get(login) if login is not None else None
                if login is not None:
                    req.login = login
                    req.bad_password = acc is None or acc["password"] != password
                try:
                    method = getattr(SERVICE, name, None)
                    if method is None or name.startswith("_") or not name[0].isupper():
                        raise RpcError(ERR_UNKNOWN_CALL, "unknown call %s" % name)
                    if req.bad_password and name not in ("GetAccountStatus",):
                        if name == "Test":
                            w.i(0); w.i(1)
                            w.flush()
                            continue
                        raise RpcError(ERR_LOGIN, "wrong login or password")
                    method(w, req)
                except RpcError as e:
                    w.out = io.BytesIO()
                    w.i(e.code); w.s(str(e))
                    log("call %s failed" % name, str(e))
                w.flush()
        except (EOFError, ConnectionError, OSError):
            pass
        except Exception as e:  # a broken call ends its connection, never the server
            log("connection failed", repr(e))


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    global SERVICE
    p = argparse.ArgumentParser(description="stand-in for the provider's service")
    p.add_argument("--host", default=os.environ.get("RPC_HOST", "127.0.0.1"))
    p.add_argument("--port", type=int, default=int(os.environ.get("RPC_PORT", "11190")))
    p.add_argument("--nntp", default=os.environ.get("NNTP_SERVER", "127.0.0.1:" + os.environ.get("NNTP_PORT", "11119")))
    p.add_argument("--nntp-user", default=os.environ.get("NNTP_USER"))
    p.add_argument("--nntp-pass", default=os.environ.get("NNTP_PASS"))
    p.add_argument("--account", action="append")
    p.add_argument("--release-password", default=os.environ.get("RPC_RELEASE_PASSWORD"))
    p.add_argument("--upload-website", action="append")
    p.add_argument("--group-category", action="append")
    args = p.parse_args()
    index = Index(args.nntp, args.nntp_user, args.nntp_pass)
    SERVICE = Service(State(args, index))
    index.refresh()
    server = Server((args.host, args.port), Handler)
    log("%s listening on %s:%d, news server %s, %d threads indexed"
        % (VERSION, args.host, server.server_address[1], args.nntp, len(index.threads)))
    server.serve_forever()


if __name__ == "__main__":
    main()
