# Stand-in for the document server (ERMS): serves documents and stores the signed ones it is sent.
# It cannot add the long-term validation data of a real XLong conversion.
# Usage: python3 erms.py PORT FOLDER
import base64, json, os, sys
from http.server import BaseHTTPRequestHandler, HTTPServer

folder = sys.argv[2]


class Handler(BaseHTTPRequestHandler):
    def answer(self, code, body=b""):
        self.send_response(code)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def body(self):
        if "Content-Length" in self.headers:
            return self.rfile.read(int(self.headers["Content-Length"]))
        data = b""
        while True:
            size = int(self.rfile.readline(), 16)
            data += self.rfile.read(size + 2)[:size]
            if not size:
                return data

    def do_GET(self):
        path = os.path.join(folder, os.path.basename(self.path))
        if not os.path.isfile(path):
            return self.answer(404)
        with open(path, "rb") as f:
            self.answer(200, f.read())

    def do_POST(self):
        if self.path != "/ERMS/Sign/esign/ConvertToXLong":
            return self.answer(404)
        for doc in json.loads(self.body()):
            with open(os.path.join(folder, doc["SignedFileName"]), "wb") as f:
                f.write(base64.b64decode(doc["SignedData"]))
        self.answer(200)


HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
