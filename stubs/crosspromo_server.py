#!/usr/bin/env python3
"""Stand-in for the cross-promotion server, not the real one: it answers the game's registration and
serves its promo pages. It is reached as an HTTP proxy on 127.0.0.1 (http_proxy points there), so
the game's URLs stay as they are. Usage: python3 stubs/crosspromo_server.py [port], 8765 by default."""
import re
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

PAGE = re.compile(r'/promo/show/game/([^/]*)/device/[^/]*/platform/([^/]*)/type/[^/]*/os/[^/]*/version/[^/]*(/thanks)?')
STORES = {'android': 'market://details?id=%s', 'ios': 'itms-apps://itunes.apple.com/app/id%s'}
games = {}  # game_name: the number the server gave it


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body, kind='text/html'):
        data = body.encode()
        self.send_response(status)
        self.send_header('Content-Type', kind)
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        if urlsplit(self.path).path != '/promo/add_device/xml/':
            return self.answer(404, 'not found')
        form = parse_qs(self.rfile.read(int(self.headers.get('Content-Length', 0))).decode())
        game = games.setdefault(form.get('game_name', [''])[0], len(games) + 1)
        has_list = int(form.get('platform_name', [''])[0] in STORES)
        self.answer(200, '<success><game>%d</game><has_list>%d</has_list></success>' % (game, has_list), 'text/xml')

    def do_GET(self):
        page = PAGE.fullmatch(urlsplit(self.path).path)
        if not page:
            return self.answer(404, 'not found')
        game, platform, thanks = page.groups()
        if thanks:
            return self.answer(200, '<html><body><h1>Thanks for playing!</h1></body></html>')
        link = '<a href="%s">Get game %s</a>' % (STORES[platform] % game, game) if platform in STORES else ''
        self.answer(200, '<html><body><h1>More games</h1>%s</body></html>' % link)


if __name__ == '__main__':
    ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1]) if len(sys.argv) > 1 else 8765), Handler).serve_forever()
