#!/usr/bin/env python3
"""Licence-server stand-in for local runs and tests. It always refuses.

The real registration server cannot be had. This one listens on 127.0.0.1 only, prints every
request it gets to stdout, and refuses it with HTTP 403. Requests are sealed by SecureTransaction
under a session key that is wrapped with the program's public key, which is all zeros, so nobody
can open them or write a reply that the program would accept. The client reports the 403 through
ServerTransaction -> queryFailedWithReason, so the registration panel shows the refusal and the
licence stays invalid.

Point the program at it with DESIGNER_REGISTRATION_URL=http://127.0.0.1:PORT/register.cgi
Usage: python3 license_server.py [port]   (default 8765)
"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

REFUSAL = b"Licence refused: this server grants no licences.\n"


class RefusingHandler(BaseHTTPRequestHandler):
    def refuse(self):
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length) if length > 0 else b""
        print(f"{self.command} {self.path} from {self.client_address[0]}, "
              f"Content-Type {self.headers.get('Content-Type')}, {len(body)} bytes", flush=True)
        print(body.decode("ascii", "replace"), flush=True)
        self.send_response(403, "Licence refused")
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(REFUSAL)))
        self.end_headers()
        self.wfile.write(REFUSAL)

    do_POST = refuse
    do_GET = refuse

    def log_message(self, format, *args):
        pass


def main():
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    server = HTTPServer(("127.0.0.1", port), RefusingHandler)
    print(f"licence-server stand-in on http://127.0.0.1:{port}/ (refuses everything)", flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
