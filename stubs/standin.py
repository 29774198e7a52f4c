#!/usr/bin/env python3
"""Stand-in for the servers the program talks to and that can't be had here: the betting platforms
(one family a path prefix: /gdyl, /sund, /fdyl, /fbao, /xhui, /lgzx and the other names of each
family), the open-code service (/api/opencode/{key}/{total}/{page}) and the log service (/log).
Each lottery draws a new issue every --period seconds; sessions live in memory only."""
import argparse, json, lzma, random, time, uuid
from http.cookies import SimpleCookie
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs

# Lottery id (the number of ConfigurationStatus.LotteryType) -> (code, shape).
LOTTERIES = {0: ('CQSSC', 'ssc'), 1: ('GD11X5', '11x5'), 2: ('PK10', 'pk10'), 3: ('XYFT', 'pk10'),
             4: ('FC3D', '3d'), 5: ('VRSC', 'pk10'), 6: ('BNBTCUPDOWN', 'updown')}
FAMILIES = {'gdyl': 'gdyl', 'lgzx': 'gdyl', 'sund': 'sund', 'fdyl': 'fdyl', 'hryl': 'fdyl',
            'fbao': 'fbao', 'shyl': 'fbao', 'wtyl': 'fbao', 'sjyl': 'fbao', 'mtyl': 'fbao',
            'qiyi': 'xhui', 'ddyl': 'xhui', 'xhui': 'xhui', 'lszx': 'xhui'}
ARGS = None
SESSIONS, VR_SESSIONS = set(), set()


def issue(k):
    """Issue of slot k: the day, '-', and the slot's number in that day."""
    start = k * ARGS.period
    return time.strftime('%Y%m%d', time.gmtime(start)) + '-%04d' % (start % 86400 // ARGS.period + 1)


def draw(lid, k):
    rng, shape = random.Random('%d-%d' % (lid, k)), LOTTERIES[lid][1]
    if shape == 'ssc':
        return [str(rng.randint(0, 9)) for _ in range(5)]
    if shape == '3d':
        return [str(rng.randint(0, 9)) for _ in range(3)]
    if shape == '11x5':
        return ['%02d' % n for n in rng.sample(range(1, 12), 5)]
    if shape == 'pk10':
        return ['%02d' % n for n in rng.sample(range(1, 11), 10)]
    return ['%.2f' % rng.uniform(-5, 5), '%.2f' % rng.uniform(500, 700)]


def now_slot():
    return int(time.time()) // ARGS.period


def history(lid, count):
    """The newest count drawn issues, newest first; the current slot is still open."""
    k = now_slot()
    return [(issue(j), draw(lid, j), j) for j in range(k - 1, k - 1 - count, -1)]


def encode(text):
    """The LZMA + hex form of Utility.ZipHelper: properties, the length as 8 bytes (-1: up to the
    end marker), the stream."""
    return lzma.compress(text.encode('utf-8'), format=lzma.FORMAT_ALONE).hex().upper()


def platform_reply(family, lid, method, body, cookie):
    k, rows = now_slot(), history(lid, 20)
    if family == 'gdyl' and method == 'GET':  # the Lgzx VR hall
        if cookie.get('vr') is None or cookie['vr'].value not in VR_SESSIONS:
            return json.dumps({'Message': '请重新登录VR'}, ensure_ascii=False)
        issues = [{'GameSerialNumber': n, 'GameWinningNumber': ','.join(c)} for n, c, _ in rows]
        return ('<input name="__RequestVerificationToken" type="hidden" value="%s" />' % uuid.uuid4().hex
                + json.dumps({'OldIssues': issues}, separators=(',', ':')))
    if family == 'gdyl':
        issues = [{'GameSerialNumber': issue(k), 'GameWinningNumber': ''}]
        issues += [{'GameSerialNumber': n, 'GameWinningNumber': ','.join(c)} for n, c, _ in rows]
        reply = {'OddsRestrict': {'SerialNumber': issue(k)}, 'UserReturnPoint': 5, 'OldIssues': issues}
    elif family == 'sund':
        reply = {'data': [{'n': n, 'o': ','.join(c)} for n, c, _ in rows]}
    elif family == 'fdyl':
        reply = [{'issue': n, 'opencode': ','.join(c)} for n, c, _ in rows]
    elif family == 'fbao':
        last = rows[0]
        reply = {'data': {'LotteryGame': {
            'lottery_cycle_now': {'now_cycle_id': str(k), 'now_cycle_value': issue(k),
                                  'last_cycle_value': last[0], 'last_cycle_game_result': last[1]},
            'lottery_result_history': [{'cycle_value': n, 'game_result': c, 'open_time':
                                        time.strftime('%Y-%m-%d %H:%M:%S', time.gmtime(j * ARGS.period))}
                                       for n, c, j in rows]}}}
    else:
        length = json.loads(body or '{}').get('OldIssueLength', 20)
        reply = {'CurrentIssue': {'SerialNumber': issue(k)},
                 'OldIssues': [{'SerialNumber': n, 'WinningNumber': ','.join(c)} for n, c, _ in history(lid, length)]}
    return json.dumps(reply, separators=(',', ':'))


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        self.route('GET', '')

    def do_POST(self):
        self.route('POST', self.rfile.read(int(self.headers.get('Content-Length', 0))).decode('utf-8'))

    def reply(self, text, status=200, cookie=None):
        data = text.encode('utf-8')
        self.send_response(status)
        self.send_header('Content-Type', 'text/plain; charset=utf-8')
        self.send_header('Content-Length', str(len(data)))
        if cookie:
            self.send_header('Set-Cookie', cookie + '; Path=/')
        self.end_headers()
        self.wfile.write(data)

    def route(self, method, body):
        parts = self.path.split('?')[0].strip('/').split('/')
        cookie = SimpleCookie(self.headers.get('Cookie', ''))
        if parts[0] == 'log':
            print('log:', body, flush=True)
            return self.reply('ok')
        if parts[:2] == ['api', 'opencode'] and len(parts) == 5:
            lids = [lid for lid, (code, _) in LOTTERIES.items() if code == parts[2]]
            if not lids:
                return self.reply(encode('-1'))
            rows, size, page = history(lids[0], ARGS.history), 50, int(parts[4])
            data = [{'issue': n, 'code': ','.join(c), 'lotterytime':
                     time.strftime('%Y-%m-%dT%H:%M:%S', time.gmtime(j * ARGS.period))}
                    for n, c, j in rows[(page - 1) * size:page * size]]
            return self.reply(encode(json.dumps({'total': -(-len(rows) // size), 'current': page, 'Data': data})))
        family = FAMILIES.get(parts[0])
        if family is None:
            return self.reply('not found', 404)
        if parts[1:] == ['login']:
            form = parse_qs(body)
            if form.get('username') == [ARGS.user] and form.get('password') == [ARGS.password]:
                sid = uuid.uuid4().hex
                SESSIONS.add(sid)
                return self.reply('OK', cookie='sid=' + sid)
            return self.reply('账号或密码错误', 401)
        if cookie.get('sid') is None or cookie['sid'].value not in SESSIONS:
            return self.reply(json.dumps({'Message': '请重新登录'}, ensure_ascii=False))
        if parts[1:3] == ['vr', 'login']:
            vr = uuid.uuid4().hex
            VR_SESSIONS.add(vr)
            return self.reply('OK', cookie='vr=' + vr)
        if family == 'fdyl' and parts[1:4] == ['api', 'v1', 'lotteries']:
            lid, k = int(parts[4].split('=')[1]), now_slot()
            return self.reply(json.dumps([{'issue': issue(k - 1), 'opencode': ','.join(draw(lid, k - 1)),
                                           'next': {'issue': issue(k)}}]))
        if parts[1] == 'opencode':
            return self.reply(platform_reply(family, int(parts[2]), method, body, cookie))
        return self.reply('not found', 404)


if __name__ == '__main__':
    parser = argparse.ArgumentParser(description=__doc__)
    parser.add_argument('--port', type=int, default=8700)
    parser.add_argument('--period', type=int, default=30, help='seconds between two draws')
    parser.add_argument('--history', type=int, default=500, help='draws the open-code service keeps')
    parser.add_argument('--user', default='demo')
    parser.add_argument('--password', default='demo')
    ARGS = parser.parse_args()
    ThreadingHTTPServer(('127.0.0.1', ARGS.port), Handler).serve_forever()
