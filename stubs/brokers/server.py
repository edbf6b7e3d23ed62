#!/usr/bin/env python3
# Stand-in for the three brokers' demo websites (Calnonex, SbiFx, Yjfx): one HTTPS server on 127.0.0.1:443;
# each site is a module here (calnonex.py, sbifx.py, yjfx.py) chosen by the Host header.
# Usage: server.py CERT KEY   (setup.sh makes both and starts it)
import http.cookies, importlib, math, ssl, sys, threading, time, urllib.parse
from http.server import ThreadingHTTPServer, BaseHTTPRequestHandler

LOCK = threading.RLock()        # every site handler runs under it: accounts and sessions are plain dicts

# Rates that move: a mid price per pair drifting with time, and a fixed spread. All sites quote from here.
BASE = {"USD": 150.0, "EUR": 162.0, "GBP": 190.0, "AUD": 98.0, "NZD": 90.0, "CAD": 110.0, "CHF": 170.0,
        "SGD": 112.0, "ZAR": 8.2, "HKD": 19.2, "CNY": 20.8, "KRW": 0.109, "MXN": 8.6, "TRY": 4.6,
        "NOK": 14.1, "SEK": 14.3, "PLN": 37.5, "JPY": 1.0}


def quote(pair):
    """(bid, ask) of 'AAA/BBB' now, as floats rounded to the pair's digits."""
    a, b = pair.split("/")
    big = b == "JPY" and BASE[a] > 1
    digits = 3 if big else 5
    phase = sum(map(ord, pair))
    mid = BASE[a] / BASE[b] * (1 + 0.002 * math.sin(time.time() / 5.0 + phase))
    half = 0.003 if big else 0.00003
    return round(mid - half, digits), round(mid + half, digits)


class Request:
    def __init__(self, handler, body):
        u = urllib.parse.urlsplit(handler.path)
        self.method = handler.command
        self.path = u.path
        self.query = dict(urllib.parse.parse_qsl(u.query, keep_blank_values=True))
        self.form = dict(urllib.parse.parse_qsl(body.decode("utf-8", "replace"), keep_blank_values=True))
        self.args = dict(self.query, **self.form)
        c = http.cookies.SimpleCookie(handler.headers.get("Cookie", ""))
        self.cookies = {k: m.value for k, m in c.items()}
        self.host = handler.headers.get("Host", "").split(":")[0]


class Response:
    def __init__(self, body="", status=200, content_type="text/html; charset=utf-8", location=None):
        self.body, self.status, self.content_type, self.location = body, status, content_type, location
        self.cookies = {}


def redirect(url):
    return Response(status=302, location=url)


sys.modules["server"] = sys.modules[__name__]     # the site modules' `import server` is this module, not a second copy
SITES = {}
for name in ("calnonex", "sbifx", "yjfx"):
    try:
        mod = importlib.import_module(name)
    except ImportError:
        continue
    for h in mod.HOSTS:
        SITES[h] = mod


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_GET(self):
        self.serve()

    def do_POST(self):
        self.serve()

    def serve(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        req = Request(self, body)
        site = SITES.get(req.host)
        with LOCK:
            if site is None:
                res = Response("no such site", 404, "text/plain")
            elif req.path == "/__stub/end_sessions":      # for tests: the site ends every session
                site.SESSIONS.clear()
                res = Response("ok", content_type="text/plain")
            else:
                res = site.handle(req)
        data = res.body if isinstance(res.body, bytes) else res.body.encode("utf-8")
        self.send_response(res.status)
        self.send_header("Content-Type", res.content_type)
        self.send_header("Content-Length", str(len(data)))
        self.send_header("Cache-Control", "no-cache")
        if res.location:
            self.send_header("Location", res.location)
        for k, v in res.cookies.items():
            self.send_header("Set-Cookie", "%s=%s; Path=/" % (k, v))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, fmt, *args):
        pass


if __name__ == "__main__":
    srv = ThreadingHTTPServer(("127.0.0.1", 443), Handler)
    ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    ctx.load_cert_chain(sys.argv[1], sys.argv[2])
    srv.socket = ctx.wrap_socket(srv.socket, server_side=True)
    srv.serve_forever()
