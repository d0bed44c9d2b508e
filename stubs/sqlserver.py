#!/usr/bin/env python3
"""Stand-in for SQL Server: just enough TDS 7.4 for WebServiceHelper.Log's procedure call, appended to
FILE as one JSON line a call. Usage: python3 stubs/sqlserver.py PORT FILE"""
import json, socket, struct, sys, threading, uuid

lock = threading.Lock()
DONE = b'\xfd' + bytes(12)


def read(conn):
    data = b''
    while True:
        head = conn.recv(8, socket.MSG_WAITALL)
        if len(head) < 8:
            return None, None
        data += conn.recv(struct.unpack('>H', head[2:4])[0] - 8, socket.MSG_WAITALL)
        if head[1] & 1:
            return head[0], data


def text(data, pos, chars):
    return data[pos:pos + 2 * chars].decode('utf-16-le'), pos + 2 * chars


def rpc(data):
    pos = struct.unpack_from('<I', data)[0]
    proc, pos = text(data, pos + 2, struct.unpack_from('<H', data, pos)[0])
    params = {}
    pos += 2
    while pos < len(data):
        name, pos = text(data, pos + 1, data[pos])
        kind = data[pos + 1]
        if kind == 0xE7:
            size = struct.unpack_from('<H', data, pos + 9)[0]
            value, pos = (None, pos + 11) if size == 0xFFFF else text(data, pos + 11, size // 2)
        else:
            size = data[pos + 3]
            raw, pos = data[pos + 4:pos + 4 + size], pos + 4 + size
            value = None if not size else str(uuid.UUID(bytes_le=raw)) if kind == 0x24 else int.from_bytes(raw, 'little', signed=True)
        params[name] = value
    with lock, open(sys.argv[2], 'a') as table:
        table.write(json.dumps({'proc': proc, 'params': params}) + '\n')


def serve(conn):
    while True:
        kind, data = read(conn)
        if kind is None:
            return conn.close()
        body = DONE
        if kind == 0x12:
            body = b'\0\0\x0b\0\x06\x01\0\x11\0\x01\xff\x0e' + bytes(5) + b'\x02'
        elif kind == 0x10:
            ack = b'\x01\x74\0\0\x04\x04' + 'stub'.encode('utf-16-le') + b'\x0e\0\0\0'
            body = b'\xe3\x08\0\x07\x05\x09\x04\xd0\0\x34\0\xad' + struct.pack('<H', len(ack)) + ack + DONE
        elif kind == 3:
            rpc(data)
            body = b'\xfe' + struct.pack('<HHQ', 0x10, 0xE0, 1)
        conn.sendall(struct.pack('>BBHI', 4, 1, len(body) + 8, 256) + body)


server = socket.create_server(('127.0.0.1', int(sys.argv[1])))
print('listening', flush=True)
while True:
    threading.Thread(target=serve, args=(server.accept()[0],), daemon=True).start()
