# 渠道SDK登录校验服务的替身：app、sdk、uin、sess 都给了时答 "0"，否则答 "1"
# 游戏用 http_proxy 指向这里，请求行里是完整的URL
import http.server
import sys
from urllib.parse import parse_qs, urlsplit


class CheckHandler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        query = parse_qs(urlsplit(self.path).query)
        code = b"0" if all(query.get(k) for k in ("app", "sdk", "uin", "sess")) else b"1"
        self.send_response(200)
        self.send_header("Content-Length", str(len(code)))
        self.end_headers()
        self.wfile.write(code)


port = int(sys.argv[1]) if len(sys.argv) > 1 else 8001
http.server.HTTPServer(("127.0.0.1", port), CheckHandler).serve_forever()
