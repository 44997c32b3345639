"""Stand-in for the licence server, which is not available: HTTPS on 127.0.0.1 that never grants a
licence. A POST carries a JSON object whose one value is the key; every key is refused with
Success false and a message naming it, and a key given with --blocked is refused with the error
code that makes the program delete its stored licence. A GET answers 200, for the reachability
check. Prints "port N" once it listens (--port 0 takes any free port)."""
import argparse
import json
import ssl
from http.server import BaseHTTPRequestHandler, HTTPServer

# The stand-in string table's entry 104, which LicenseActivationDialog compares ErrorCode with.
BLOCKED_CODE = "[104]"


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=0)
    parser.add_argument("--cert", required=True)
    parser.add_argument("--key", required=True)
    parser.add_argument("--blocked", action="append", default=[])
    args = parser.parse_args()

    class Handler(BaseHTTPRequestHandler):
        def answer(self, status, body):
            data = json.dumps(body).encode()
            self.send_response(status)
            self.send_header("Content-Type", "application/json")
            self.send_header("Content-Length", str(len(data)))
            self.end_headers()
            self.wfile.write(data)

        def do_GET(self):
            self.answer(200, {})

        def do_POST(self):
            try:
                body = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))))
                key = str(next(iter(body.values())))
            except (ValueError, AttributeError, StopIteration):
                self.answer(400, {"Success": False, "Message": "bad request"})
                return
            if key in args.blocked:
                self.answer(200, {"Success": False, "ErrorCode": BLOCKED_CODE, "Message": f"key {key} is blocked"})
            else:
                self.answer(200, {"Success": False, "ErrorCode": "refused",
                                  "Message": f"key {key} refused: this stand-in grants no licence"})

    server = HTTPServer(("127.0.0.1", args.port), Handler)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(args.cert, args.key)
    server.socket = context.wrap_socket(server.socket, server_side=True)
    print("port", server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
