#!/usr/bin/env python3
# Stand-in for i.imgur.com's image host, used as an HTTP proxy (http_proxy=http://127.0.0.1:PORT).
# Whether NAME exists and its size come from a hash of NAME; a missing one redirects to removed.png (161x81).
# Usage: python3 stubs/imgur.py PORT
import hashlib, struct, sys, zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


def png(width, height, shade):
    rows = (b"\0" + bytes([shade]) * width) * height  # grey, 8 bits, no filter
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 0, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(rows)) + chunk(b"IEND", b""))


class image_host(BaseHTTPRequestHandler):
    def do_GET(self):
        name = self.path.rsplit("/", 1)[-1].split(".")[0]
        digest = hashlib.md5(name.encode()).digest()
        if name == "removed":
            body = png(161, 81, 128)
        elif digest[0] < 160:
            body = png(20 + 2 * digest[1], 20 + 2 * digest[2], digest[3])
        else:
            self.send_response(302)
            self.send_header("Location", "http://i.imgur.com/removed.png")
            self.end_headers()
            return
        self.send_response(200)
        self.send_header("Content-Type", "image/png")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), image_host).serve_forever()
