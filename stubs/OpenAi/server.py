#!/usr/bin/env python3
# Stand-in for the OpenAI API, on 127.0.0.1 only: GET /models lists what it serves, POST
# /audio/transcriptions hands the WAV to Debian's pocketsphinx (packages pocketsphinx and
# pocketsphinx-en-us), POST /chat/completions answers with the user's text and counts its words
# as tokens. Usage: python3 stubs/OpenAi/server.py [PORT]  (default 8787)
import email
import json
import subprocess
import sys
import tempfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

MODELS = ["gpt-4o-mini", "whisper-1"]


class Handler(BaseHTTPRequestHandler):
    def reply(self, status, body):
        data = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        if self.path.endswith("/models"):
            self.reply(200, {"object": "list", "data": [{"id": m, "object": "model"} for m in MODELS]})
        else:
            self.reply(404, {"error": {"message": f"No route {self.path}"}})

    def do_POST(self):
        body = self.rfile.read(int(self.headers["Content-Length"]))
        if self.path.endswith("/audio/transcriptions"):
            form = email.message_from_bytes(b"Content-Type: " + self.headers["Content-Type"].encode() + b"\r\n\r\n" + body)
            parts = {p.get_param("name", header="content-disposition"): p.get_payload(decode=True) for p in form.get_payload()}
            with tempfile.NamedTemporaryFile(suffix=".wav") as wav:
                wav.write(parts["file"])
                wav.flush()
                heard = subprocess.run(["pocketsphinx_continuous", "-infile", wav.name, "-logfn", "/dev/null"],
                                       capture_output=True, text=True).stdout
            self.reply(200, {"text": " ".join(heard.split())})
        elif self.path.endswith("/chat/completions"):
            request = json.loads(body)
            text = request["messages"][-1]["content"]
            self.reply(200, {"model": request["model"],
                             "choices": [{"index": 0, "message": {"role": "assistant", "content": text}}],
                             "usage": {"total_tokens": len(text.split())}})
        else:
            self.reply(404, {"error": {"message": f"No route {self.path}"}})


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8787), Handler).serve_forever()
