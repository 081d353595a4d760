#!/usr/bin/env python3
"""Stand-in for the chat server of src/TALNEZO (TALNEZO.Network: SimpleSocket, NetworkHelper, NetworkBaseReceiver).

Relays chat messages between the clients joined to it, in the client's own framing:
  - a frame is [type byte][u16 little-endian length][data]: type 0 carries a BSON document; the server's ping is
    [1, 0, 0] and the client's pong is the single byte [2];
  - every document the server sends has an int "type": 1 the user list (to a client that joins: "id" its own id,
    "users" the ids joined), 3 a message ("id" the sender, "msg" its text), 4 a user in and 5 a user out ("id");
  - a document a client sends is a message: its "msg" goes to every other client.
Only the BSON types these documents use are read and written (int32, int64, double, string, bool, document, array).

    python3 stubs/chat-server/server.py [PORT]      (default 8095, on 127.0.0.1)
"""
import socket
import struct
import sys
import threading


def _cstring(data, i):
    end = data.index(b"\0", i)
    return data[i:end].decode("utf-8"), end + 1


def bson_load(data, i=0):
    size = struct.unpack_from("<i", data, i)[0]
    end, i, doc = i + size - 1, i + 4, {}
    while i < end:
        kind, (name, i) = data[i], _cstring(data, i + 1)
        if kind == 0x10:
            value, i = struct.unpack_from("<i", data, i)[0], i + 4
        elif kind == 0x12:
            value, i = struct.unpack_from("<q", data, i)[0], i + 8
        elif kind == 0x01:
            value, i = struct.unpack_from("<d", data, i)[0], i + 8
        elif kind == 0x08:
            value, i = data[i] != 0, i + 1
        elif kind == 0x02:
            n = struct.unpack_from("<i", data, i)[0]
            value, i = data[i + 4:i + 3 + n].decode("utf-8"), i + 4 + n
        elif kind in (0x03, 0x04):
            n = struct.unpack_from("<i", data, i)[0]
            value, i = bson_load(data, i), i + n
            if kind == 0x04:
                value = list(value.values())
        else:
            raise ValueError("BSON type %d" % kind)
        doc[name] = value
    return doc


def bson_dump(doc):
    out = b""
    for name, value in (doc.items() if isinstance(doc, dict) else enumerate(doc)):
        key = str(name).encode("utf-8") + b"\0"
        if isinstance(value, bool):
            out += b"\x08" + key + (b"\1" if value else b"\0")
        elif isinstance(value, int):
            out += b"\x10" + key + struct.pack("<i", value)
        elif isinstance(value, float):
            out += b"\x01" + key + struct.pack("<d", value)
        elif isinstance(value, str):
            text = value.encode("utf-8") + b"\0"
            out += b"\x02" + key + struct.pack("<i", len(text)) + text
        else:
            out += (b"\x04" if isinstance(value, list) else b"\x03") + key + bson_dump(value)
    return struct.pack("<i", len(out) + 5) + out + b"\0"


class ChatServer:
    def __init__(self):
        self.clients = {}
        self.next_id = 1
        self.lock = threading.Lock()

    def send(self, conn, doc):
        data = bson_dump(doc)
        try:
            conn.sendall(struct.pack("<BH", 0, len(data)) + data)
        except OSError:
            pass

    def others(self, cid, doc):
        with self.lock:
            conns = [c for i, c in self.clients.items() if i != cid]
        for c in conns:
            self.send(c, doc)

    def serve(self, conn):
        with self.lock:
            cid, self.next_id = self.next_id, self.next_id + 1
            self.clients[cid] = conn
            users = sorted(self.clients)
        print("user %d in" % cid, flush=True)
        conn.sendall(bytes([1, 0, 0]))
        self.send(conn, {"type": 1, "id": cid, "users": users})
        self.others(cid, {"type": 4, "id": cid})
        stream = conn.makefile("rb")
        try:
            while True:
                head = stream.read(1)
                if not head:
                    break
                if head[0] == 2:
                    continue
                size = struct.unpack("<H", stream.read(2))[0]
                doc = bson_load(stream.read(size))
                print("user %d says %r" % (cid, doc.get("msg")), flush=True)
                self.others(cid, {"type": 3, "id": cid, "msg": str(doc.get("msg", ""))})
        except (OSError, ValueError, struct.error):
            pass
        with self.lock:
            del self.clients[cid]
        conn.close()
        print("user %d out" % cid, flush=True)
        self.others(cid, {"type": 5, "id": cid})


def main():
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8095
    listener = socket.socket()
    listener.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    listener.bind(("127.0.0.1", port))
    listener.listen()
    print("chat server on 127.0.0.1:%d" % port, flush=True)
    server = ChatServer()
    while True:
        conn, _ = listener.accept()
        threading.Thread(target=server.serve, args=(conn,), daemon=True).start()


if __name__ == "__main__":
    main()
