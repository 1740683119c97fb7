# Stands in for the push server (push.puzzlegame.example): it accepts every request and appends it to a log file.
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Accept(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        with open(sys.argv[2], "ab") as log:
            log.write(self.path.encode() + b" " + body + b"\n")
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.end_headers()
        self.wfile.write(b'{"success":1}')


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Accept).serve_forever()
