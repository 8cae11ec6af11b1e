#!/usr/bin/env python3
"""Stand-in for the two servers that CitrixInstaller calls: the internet check page (GET /)
and the version API (GET /Citrix, answering the highest version in citrix-versions.txt).
Usage: python3 stubs/versionapi.py [port], on 127.0.0.1, port 8080 by default."""
import os
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

VERSIONS = os.path.join(os.path.dirname(os.path.abspath(__file__)), "citrix-versions.txt")


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        if self.path == "/":
            self.answer(200, "OK")
        elif self.path != "/Citrix":
            self.answer(404, "Not found")
        elif self.headers.get("X-API-Key") is None:
            self.answer(401, "No X-API-Key")
        else:
            with open(VERSIONS) as f:
                versions = [line.strip() for line in f if line.strip()]
            self.answer(200, max(versions, key=lambda v: [int(n) for n in v.split(".")]))

    def answer(self, status, body):
        self.send_response(status)
        self.end_headers()
        self.wfile.write(body.encode())


HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8080), Handler).serve_forever()
