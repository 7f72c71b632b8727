#!/usr/bin/env python3
# Stand-in for the internet, for a run of the start: a loopback HTTP server (and proxy) that answers
# every request with 200. Usage: python3 stubs/online.py [PORT]  (default 8080)
import http.server, sys

class Answer(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        body = b"<html>online</html>"
        self.send_response(200)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
print(f"answering 200 on http://127.0.0.1:{port}", flush=True)
http.server.HTTPServer(("127.0.0.1", port), Answer).serve_forever()
