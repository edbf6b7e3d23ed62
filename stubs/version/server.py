#!/usr/bin/env python3
# Stand-in for the vendor's version server that FrmLogin.CheckUpdateVersion asks for the latest release:
# answers /wordpress/fxagentcheck.php with the version it is given, on 127.0.0.1.
# Usage: server.py PORT VERSION   (setting.ini [setting] VERSIONURL=http://127.0.0.1:PORT/wordpress/fxagentcheck.php)
import sys
from http.server import HTTPServer, BaseHTTPRequestHandler


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        found = self.path.split("?")[0] == "/wordpress/fxagentcheck.php"
        data = (sys.argv[2] if found else "not found").encode("utf-8")
        self.send_response(200 if found else 404)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, fmt, *args):
        pass


HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
