#!/usr/bin/python3
"""Stand-in for SQL Server: speaks enough TDS 7.4 for System.Data.SqlClient (pre-login without
TLS, login, SQL batches and RPC sp_executesql with parameters) and runs each statement on SQLite,
one file per database name (Initial Catalog) in the data folder. Any user and password log in.
Every result column goes back as NVARCHAR.

    python3 tds_server.py [--port 1433] [--data FOLDER] [--init SCHEMA.sql] [--stop-on-eof]

--init runs the schema file on each database file when it is first made. --stop-on-eof ends the
server when its standard input closes, as it does when the process that started it ends.
"""
import argparse
import os
import socketserver
import sqlite3
import struct
import sys
import threading

COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])
PACKET = 4096


def ucs2(text):
    return text.encode("utf-16-le")


def b_varchar(text):
    return bytes([len(text)]) + ucs2(text)


def us_varchar(text):
    return struct.pack("<H", len(text)) + ucs2(text)


def done(count, more, error=False, command=0xC3):
    status = 0x10 | (0x01 if more else 0) | (0x02 if error else 0)
    return struct.pack("<BHHQ", 0xFD, status, command, count)


def split_statements(sql):
    """Splits a batch into whole statements, as SQLite reads them."""
    statements, current = [], ""
    for piece in sql.split(";"):
        current += piece + ";"
        if sqlite3.complete_statement(current):
            if current.strip(" \t\r\n;"):
                statements.append(current)
            current = ""
    if current.strip(" \t\r\n;"):
        statements.append(current)
    return statements


class Reader:
    def __init__(self, data, pos=0):
        self.data, self.pos = data, pos

    def take(self, size):
        chunk = self.data[self.pos:self.pos + size]
        self.pos += size
        return chunk

    def unpack(self, fmt):
        return struct.unpack("<" + fmt, self.take(struct.calcsize("<" + fmt)))[0]

    def text(self, chars):
        return self.take(chars * 2).decode("utf-16-le")

    def skip_all_headers(self):
        self.pos += struct.unpack("<I", self.data[self.pos:self.pos + 4])[0]

    def plp(self):
        if self.unpack("Q") == 0xFFFFFFFFFFFFFFFF:
            return None
        chunks = b""
        while True:
            size = self.unpack("I")
            if size == 0:
                return chunks
            chunks += self.take(size)

    def value(self):
        """Reads a TYPE_INFO and the value after it, for the types SqlClient sends for parameters."""
        kind = self.unpack("B")
        if kind in (0xE7, 0xEF, 0xA7, 0xAF):  # NVARCHAR, NCHAR, VARCHAR, CHAR
            maxlen = self.unpack("H")
            self.take(5)
            if maxlen == 0xFFFF:
                raw = self.plp()
            else:
                size = self.unpack("H")
                raw = None if size == 0xFFFF else self.take(size)
            if raw is None:
                return None
            return raw.decode("utf-16-le" if kind in (0xE7, 0xEF) else "latin-1")
        if kind in (0x26, 0x68):  # INTN, BITN
            self.take(1)
            size = self.unpack("B")
            return int.from_bytes(self.take(size), "little", signed=kind == 0x26) if size else None
        raise ValueError("parameter type 0x%02X is not supported" % kind)


class Session(socketserver.BaseRequestHandler):
    def read_message(self):
        kind, body = None, b""
        while True:
            header = self.recv_exact(8)
            if header is None:
                return None, None
            kind, status, length = struct.unpack(">BBH", header[:4])
            body += self.recv_exact(length - 8)
            if status & 0x01:
                return kind, body

    def recv_exact(self, size):
        data = b""
        while len(data) < size:
            chunk = self.request.recv(size - len(data))
            if not chunk:
                return None
            data += chunk
        return data

    def send_message(self, payload, kind=0x04):
        packet_id = 1
        while True:
            chunk, payload = payload[:PACKET - 8], payload[PACKET - 8:]
            status = 0x00 if payload else 0x01
            self.request.sendall(struct.pack(">BBHHBB", kind, status, len(chunk) + 8, 0, packet_id & 0xFF, 0) + chunk)
            packet_id += 1
            if not payload:
                return

    def handle(self):
        self.db = None
        while True:
            kind, body = self.read_message()
            if kind is None:
                break
            if kind == 0x12:
                self.send_message(self.prelogin())
            elif kind == 0x10:
                self.send_message(self.login(body))
            elif kind == 0x01:
                reader = Reader(body)
                reader.skip_all_headers()
                self.send_message(self.run(reader.text((len(body) - reader.pos) // 2), {}))
            elif kind == 0x03:
                self.send_message(self.rpc(body))
            elif kind == 0x06:
                self.send_message(struct.pack("<BHHQ", 0xFD, 0x20, 0, 0))
            else:
                self.send_message(done(0, False))
        if self.db is not None:
            self.db.close()

    def prelogin(self):
        # VERSION, ENCRYPTION = NOT_SUP (2) so no TLS starts, INSTOPT, THREADID, MARS.
        options = [(0x00, bytes([15, 0, 0, 0, 0, 0])), (0x01, b"\x02"), (0x02, b"\x00"), (0x03, b""), (0x04, b"\x00")]
        offset = len(options) * 5 + 1
        head, data = b"", b""
        for token, value in options:
            head += struct.pack(">BHH", token, offset + len(data), len(value))
            data += value
        return head + b"\xFF" + data

    def login(self, body):
        offset, length = struct.unpack("<HH", body[68:72])
        database = body[offset:offset + length * 2].decode("utf-16-le") or "master"
        path = os.path.join(self.server.data, database + ".sqlite")
        new = not os.path.exists(path)
        self.db = sqlite3.connect(path, isolation_level=None, check_same_thread=False)
        if new and self.server.init:
            with open(self.server.init, encoding="utf-8") as schema:
                self.db.executescript(schema.read())
        env = bytes([1]) + b_varchar(database) + b_varchar("master")
        collation = bytes([7, len(COLLATION)]) + COLLATION + bytes([0])
        ack = bytes([1]) + bytes([0x74, 0x00, 0x00, 0x04]) + b_varchar("SQL Server") + bytes([15, 0, 0, 0])
        return (struct.pack("<BH", 0xE3, len(env)) + env + struct.pack("<BH", 0xE3, len(collation)) + collation
                + struct.pack("<BH", 0xAD, len(ack)) + ack
                + done(0, False, command=0))

    def rpc(self, body):
        reader = Reader(body)
        reader.skip_all_headers()
        if reader.unpack("H") == 0xFFFF:
            reader.unpack("H")  # the procedure's number: 10 is sp_executesql
        else:
            reader.pos -= 2
            reader.text(reader.unpack("H"))
        reader.unpack("H")
        values = []
        while reader.pos < len(body):
            name = reader.text(reader.unpack("B"))
            reader.unpack("B")
            values.append((name, reader.value()))
        statement = values[0][1]
        parameters = {name[1:]: value for name, value in values[2:]}
        return self.run(statement, parameters)

    def run(self, sql, parameters):
        reply = b""
        try:
            statements = split_statements(sql)
            for index, statement in enumerate(statements):
                reply += self.execute(statement, parameters, index < len(statements) - 1)
            return reply or done(0, False)
        except (sqlite3.Error, ValueError) as error:
            message = str(error)
            token = (struct.pack("<iBB", 50000, 1, 16) + us_varchar(message) + b_varchar("tds_server")
                     + b_varchar("") + struct.pack("<i", 1))
            return reply + struct.pack("<BH", 0xAA, len(token)) + token + done(0, False, error=True)

    def execute(self, statement, parameters, more):
        cursor = self.db.execute(statement, parameters)
        if cursor.description is None:
            return done(max(cursor.rowcount, 0), more)
        reply = struct.pack("<BH", 0x81, len(cursor.description))
        for column in cursor.description:
            reply += struct.pack("<IHBH", 0, 0x0001, 0xE7, 8000) + COLLATION + b_varchar(column[0])
        rows = cursor.fetchall()
        for row in rows:
            reply += b"\xD1"
            for value in row:
                if value is None:
                    reply += b"\xFF\xFF"
                else:
                    data = ucs2(str(value))[:8000]
                    reply += struct.pack("<H", len(data)) + data
        return reply + done(len(rows), more, command=0xC1)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    parser = argparse.ArgumentParser(description="SQL Server stand-in on SQLite")
    parser.add_argument("--port", type=int, default=1433)
    parser.add_argument("--data", default="data")
    parser.add_argument("--init", help="schema file run on each new database")
    parser.add_argument("--stop-on-eof", action="store_true", help="stop when standard input closes")
    args = parser.parse_args()
    os.makedirs(args.data, exist_ok=True)
    server = Server(("127.0.0.1", args.port), Session)
    server.data, server.init = args.data, args.init
    print("tds_server listening on 127.0.0.1:%d, data in %s" % (args.port, args.data), flush=True)
    if args.stop_on_eof:
        threading.Thread(target=lambda: (sys.stdin.read(), server.shutdown()), daemon=True).start()
    server.serve_forever()


if __name__ == "__main__":
    main()
