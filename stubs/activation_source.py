#!/usr/bin/env python3
"""Stand-in for the activation source, the licence server that ELNEROLicenseProvider asks.

The real server can't be had here. As a licence server's stand-in it refuses every
activation request (HTTP 403) and never answers with a licence type, whatever the key.
It serves on 127.0.0.1, on the port given as the first argument (8642 by default).
"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Refuse(BaseHTTPRequestHandler):
    def do_GET(self):
        body = b"refused"
        self.send_response(403)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


port = int(sys.argv[1]) if len(sys.argv) > 1 else 8642
HTTPServer(("127.0.0.1", port), Refuse).serve_forever()
