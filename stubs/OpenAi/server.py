# Stand-in for the OpenAI API: models, pocketsphinx transcription, echoing chat. Usage: server.py [PORT]
import email, json, subprocess, sys, tempfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Handler(BaseHTTPRequestHandler):
    def reply(self, body, status=200):
        data = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        self.reply({"data": [{"id": "gpt-4o-mini"}, {"id": "whisper-1"}]})

    def do_POST(self):
        body = self.rfile.read(int(self.headers["Content-Length"]))
        if self.path.endswith("/transcriptions"):
            form = email.message_from_bytes(b"Content-Type: " + self.headers["Content-Type"].encode() + b"\r\n\r\n" + body)
            with tempfile.NamedTemporaryFile(suffix=".wav") as wav:
                wav.write(next(p for p in form.get_payload() if p.get_filename()).get_payload(decode=True))
                wav.flush()
                heard = subprocess.run(["pocketsphinx_continuous", "-infile", wav.name, "-logfn", "/dev/null"], capture_output=True, text=True)
            self.reply({"text": " ".join(heard.stdout.split())})
        else:
            text = json.loads(body)["messages"][-1]["content"]
            self.reply({"choices": [{"message": {"content": text}}], "usage": {"total_tokens": len(text.split())}})


ThreadingHTTPServer(("127.0.0.1", int((sys.argv + ["8787"])[1])), Handler).serve_forever()
