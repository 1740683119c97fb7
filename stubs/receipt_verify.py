# Stands in for the receipt-verify server (iap-verify.example): it refuses every receipt.
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Refuse(BaseHTTPRequestHandler):
    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length", 0)))
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.end_headers()
        self.wfile.write(b"false")


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Refuse).serve_forever()
