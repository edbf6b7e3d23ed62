# Stand-in for SBI証券 FX's demo website (fx-demo.sbisec.co.jp/forex_demo): login, the top frameset (header, order,
# priceFrame), the rate feed, new market orders, positions, settlement, the account and logout, as SbiFx reads them.
# Demo account: ID sbidemo, password sbi12345 (also the order password). 1 lot = 10,000 units (HKD, CNY, KRW, MXN: 100,000).
import datetime, html, math, secrets, time
import server

HOSTS = ["fx-demo.sbisec.co.jp"]
SESSIONS = {}
B = "/forex_demo/trade/client/"
PAIRS = ["USD/JPY", "EUR/JPY", "GBP/JPY", "AUD/JPY", "NZD/JPY", "CAD/JPY", "CHF/JPY", "CNY/JPY", "HKD/JPY", "KRW/JPY",
         "ZAR/JPY", "SGD/JPY", "MXN/JPY", "TRY/JPY", "NOK/JPY", "SEK/JPY", "PLN/JPY", "EUR/USD", "GBP/USD", "AUD/USD"]
UNIT = {p: 100000 if p[:3] in ("HKD", "CNY", "KRW", "MXN") else 10000 for p in PAIRS}
LEVERAGE = 25
MAX_LOTS = 100
ACCOUNTS = {"sbidemo": {"pw": "sbi12345", "balance": 1000000, "realized": 0, "pos": [], "no": 100000}}
JST = datetime.timezone(datetime.timedelta(hours=9))
esc = html.escape


def now_s():
    return datetime.datetime.now(JST).strftime("%Y/%m/%d %H:%M:%S")


def rate_s(pair, x):
    return ("%.3f" if pair.endswith("JPY") else "%.5f") % x


def lots_s(x):
    return ("%.1f" % x).rstrip("0").rstrip(".")


def yen_s(x):
    return "{:,}".format(int(x))


def value_rate(pair, side):
    """Rate a position of this side is valued and closed at: bid for a buy, ask for a sell."""
    bid, ask = server.quote(pair)
    return bid if side == 1 else ask


def to_yen(pair, x):
    """Amount in the pair's quote currency to yen, rounded to 2 places then cut toward zero (the plug-in's way)."""
    if not pair.endswith("JPY"):
        bid, ask = server.quote(pair[4:] + "/JPY")
        x = x * (bid if x > 0 else ask)
    r = math.floor(abs(x) * 100 + 0.5) / 100
    return int(r) if x >= 0 else -int(r)


def mark(p, force=False):
    """Daily mark to market (値洗い) at 7:00 JST: the position's valuation rate and marked profit move to the rate now."""
    cut = datetime.datetime.now(JST).replace(hour=7, minute=0, second=0, microsecond=0)
    if cut > datetime.datetime.now(JST):
        cut -= datetime.timedelta(days=1)
    if force or p["mt"] < cut.timestamp():
        r = value_rate(p["pair"], p["side"])
        p["mp"] += to_yen(p["pair"], (r - p["mark"]) * p["side"] * p["lots"] * UNIT[p["pair"]])
        p["mark"], p["mt"] = r, time.time()


def profit(p, lots=None):
    """Unrealised yen profit of a position (or of `lots` of it): marked profit plus the move since the mark."""
    lots = p["lots"] if lots is None else lots
    mp = p["mp"] if lots == p["lots"] else int(p["mp"] * lots / p["lots"])
    diff = (value_rate(p["pair"], p["side"]) - p["mark"]) if p["side"] == 1 else (p["mark"] - value_rate(p["pair"], p["side"]))
    return mp + to_yen(p["pair"], diff * lots * UNIT[p["pair"]])


def margin(pair, side, lots):
    x = value_rate(pair, side) * lots * UNIT[pair]
    if not pair.endswith("JPY"):
        x *= server.quote(pair[4:] + "/JPY")[0]
    return math.ceil(round(x / LEVERAGE, 6))


def account(a):
    for p in a["pos"]:
        mark(p)
    unreal = sum(profit(p) for p in a["pos"])
    used = sum(margin(p["pair"], p["side"], p["lots"]) for p in a["pos"])
    equity = a["balance"] + unreal
    return {"unreal": unreal, "used": used, "equity": equity, "ratio": equity / used * 100 if used else None}


def page(title, body, head=""):
    return server.Response('<html><head><meta charset="utf-8"><title>%s</title>%s</head><body>%s</body></html>' % (title, head, body))


def lost():
    return page("セッション切れ", '<p>セッションが切れました。再度ログインしてください。</p><a href="%slogin.aspx" target="_top">ログイン画面へ</a>'
                '<script>top.location.href="%slogin.aspx?result=timeout";</script>' % (B, B))


def login_page(req):
    r = req.query.get("result", "")
    msg = {"error": "ログインIDまたはログインパスワードが違います。", "timeout": "セッションが切れました。再度ログインしてください。"}.get(r, "")
    return page("SBI FX デモ取引 ログイン",
                '<h1>SBI FX デモ取引</h1>%s<form method="post" action="%slogin.aspx"><table>'
                '<tr><td>ログインID</td><td><input type="text" id="MemberId" name="MemberId"></td></tr>'
                '<tr><td>パスワード</td><td><input type="password" id="PassWord" name="PassWord"></td></tr></table>'
                '<input type="submit" id="login" name="login" value="ログイン"></form>' % ('<p class="err">%s</p>' % msg if msg else "", B))


def do_login(req):
    user, pw = req.form.get("MemberId", ""), req.form.get("PassWord", "")
    if user not in ACCOUNTS or ACCOUNTS[user]["pw"] != pw:
        return server.redirect(B + "login.aspx?result=error")
    sid = secrets.token_hex(12)
    SESSIONS[sid] = {"user": user, "tokens": {}}
    res = server.redirect(B + "main.aspx")
    res.cookies["ASP.NET_SessionId"] = sid
    return res


MAIN = ('<html><head><meta charset="utf-8"><title>SBI FX デモ取引</title><script>'
        'setInterval(function(){var x=new XMLHttpRequest();x.open("GET","' + B + 'util/sessionCheck.aspx",true);'
        'x.onreadystatechange=function(){if(x.readyState==4&&x.status==200&&x.responseText.indexOf("0")==0)'
        'location.href="' + B + 'login.aspx?result=timeout";};x.send(null);},2000);</script></head>'
        '<frameset rows="70,*,150"><frame name="header" id="header" src="' + B + 'topframe0.aspx?type=1&amp;menu=0">'
        '<frame name="order" id="order" src="' + B + 'kouza/kouzaJyoukyou.aspx">'
        '<frame name="priceFrame" id="priceFrame" src="' + B + 'price.aspx"></frameset></html>')


def header(user):
    li = "".join('<li><a href="%s%s" target="%s">%s</a></li>' % (B, u, t, n) for u, t, n in [
        ("cyuumon/sinkicyuumon.aspx?meigaraId=USD/JPY&amp;urikai=1&amp;mini=0", "order", "新規注文"),
        ("cyuumon/tatigyokuList.aspx?urikai=1&amp;mini=0", "order", "建玉一覧・決済"),
        ("kouza/kouzaJyoukyou.aspx", "order", "口座管理"), ("logoff.aspx", "_top", "ログアウト")])
    return page("メニュー", '<b>SBI FX デモ取引</b> %s 様 (%s)<ul id="navi1">%s</ul>' % (esc(user), now_s(), li))


def price_board():
    rows = "".join('<tr><td>%s</td><td id="b_%s">%s</td><td id="a_%s">%s</td></tr>' % (
        p, p.replace("/", ""), rate_s(p, server.quote(p)[0]), p.replace("/", ""), rate_s(p, server.quote(p)[1])) for p in PAIRS)
    js = ('<script>setInterval(function(){var x=new XMLHttpRequest();x.open("GET","%sutil/getRateManualByMeigaraIds.aspx",true);'
          'x.onreadystatechange=function(){if(x.readyState!=4||x.status!=200)return;var r=x.responseText.split("!");'
          'for(var i=0;i<r.length;i++){var v=r[i].split(",");if(v.length<3)continue;var b=document.getElementById("b_"+v[0]);'
          'if(b){b.innerText=v[1];document.getElementById("a_"+v[0]).innerText=v[2];}}};x.send(null);},5000);</script>' % B)
    return page("レート", '<table border="1"><tr><th>通貨ペア</th><th>売(BID)</th><th>買(ASK)</th></tr>%s</table>%s' % (rows, js))


def rate_feed(req):
    ids = [s for s in req.query.get("meigaraId", "").split(",") if s] or [p.replace("/", "") for p in PAIRS]
    out = ""
    for s in ids:
        p = s[:3] + "/" + s[3:]
        if p in UNIT:
            bid, ask = server.quote(p)
            out += "%s,%s,%s,%s!" % (s, rate_s(p, bid), rate_s(p, ask), now_s())
    return server.Response(out, content_type="text/plain; charset=utf-8")


def side_s(side):
    return "買" if side == 1 else "売"


def parse_lots(s):
    try:
        x = float(s)
    except ValueError:
        return None
    return x if x > 0 and abs(x * 10 - round(x * 10)) < 1e-9 else None


def new_token(sess, **kw):
    t = secrets.token_hex(8)
    kw["t"] = time.time()
    sess["tokens"][t] = kw
    return t


def confirm_form(url, token, rows):
    return ('<table border="1">%s</table><form method="post" action="%s"><input type="hidden" name="step" value="order">'
            '<input type="hidden" name="token" value="%s"><input type="submit" name="hattyuu" value="注文発注"></form>'
            % ("".join("<tr><td>%s</td><td>%s</td></tr>" % r for r in rows), url, token))


def take_token(sess, req):
    tk = sess["tokens"].pop(req.form.get("token", ""), None)
    return tk if tk and time.time() - tk["t"] <= 60 else None


def new_order(req, sess, a):
    url = B + "cyuumon/sinkicyuumon.aspx"
    pair, side = req.args.get("meigaraId", "USD/JPY"), -1 if req.args.get("urikai") == "-1" else 1
    if pair not in UNIT:
        return page("新規注文", "<p>銘柄が正しくありません。</p>")
    step, msg = req.form.get("step", ""), ""
    if step == "confirm":
        lots = parse_lots(req.form.get("maisuu", ""))
        st = account(a)
        if req.form.get("orderpass", "") != a["pw"]:
            msg = "取引パスワードが違います。"
        elif lots is None:
            msg = "枚数が正しくありません。"
        elif lots > MAX_LOTS or st["used"] + margin(pair, side, lots) > st["equity"]:
            msg = "ただいま成行注文はお受けできません。（1回の注文は%d枚まで、必要保証金は実質保証金の範囲内です）" % MAX_LOTS
        else:
            tk = new_token(sess, pair=pair, side=side, lots=lots)
            return page("新規注文 確認", "<h2>新規注文 確認</h2>" + confirm_form(url, tk, [
                ("通貨ペア", pair), ("売買", side_s(side)), ("枚数", "%s枚 (%s通貨)" % (lots_s(lots), yen_s(lots * UNIT[pair]))),
                ("執行条件", "成行"), ("現在レート", rate_s(pair, value_rate(pair, -side)))]))
    elif step == "order":
        tk = take_token(sess, req)
        if tk is None:
            return page("新規注文 結果", "<h2>新規注文 結果</h2><p>注文が失効しました。もう一度ご注文ください。</p>")
        st = account(a)
        if st["used"] + margin(tk["pair"], tk["side"], tk["lots"]) > st["equity"]:
            return page("新規注文 結果", "<h2>新規注文 結果</h2><p>ただいま成行注文はお受けできません。（必要保証金が不足しています）</p>")
        a["no"] += 1
        r = value_rate(tk["pair"], -tk["side"])
        a["pos"].append({"no": a["no"], "pair": tk["pair"], "side": tk["side"], "lots": tk["lots"], "rate": r,
                         "time": now_s(), "mark": r, "mp": 0, "mt": time.time()})
        return page("新規注文 結果", "<h2>新規注文 結果</h2><p>ご注文を受付いたしました。</p><table border=\"1\">%s</table>" % "".join(
            "<tr><td>%s</td><td>%s</td></tr>" % x for x in [("注文番号", a["no"]), ("通貨ペア", tk["pair"]), ("売買", side_s(tk["side"])),
                                                           ("枚数", lots_s(tk["lots"])), ("約定価格", rate_s(tk["pair"], r))]))
    return page("新規注文", '<h2>新規注文（成行）</h2><p class="err">%s</p><form method="post" action="%s">'
                '<input type="hidden" name="step" value="confirm"><input type="hidden" name="meigaraId" value="%s">'
                '<input type="hidden" name="urikai" value="%d"><table border="1"><tr><td>通貨ペア</td><td>%s</td></tr>'
                '<tr><td>売買</td><td>%s</td></tr><tr><td>枚数</td><td><input type="text" id="maisuu" name="maisuu" value="1"> 枚 (1枚=%s通貨)</td></tr>'
                '<tr><td>取引パスワード</td><td><input type="password" id="orderpass" name="orderpass"></td></tr></table>'
                '<input type="submit" id="Skip_Submit" name="Skip_Submit" value="確認画面へ"></form>'
                % (msg, url, esc(pair), side, esc(pair), side_s(side), yen_s(UNIT[pair])))


def position_list(req, a):
    pair = req.query.get("meigaraId", "")
    account(a)
    opts = "".join('<option value="%s"%s>%s</option>' % (v, " selected" if v == pair else "", v or "全て") for v in [""] + PAIRS)
    ps = [p for p in a["pos"] if not pair or p["pair"] == pair]
    head = "".join("<th>%s</th>" % h for h in ["通貨ペア", "約定日時", "建玉番号", "約定価格", "値洗レート", "枚数", "値洗損益",
                                               "評価損益", "売買", "取引数量", "評価レート", "必要保証金", "執行条件", "決済"])
    rows, bulk = "", ""
    for p in ps:
        u = -p["side"]
        cells = [p["pair"], p["time"], p["no"], rate_s(p["pair"], p["rate"]),
                 "%s<br>(%s)" % (rate_s(p["pair"], p["mark"]), datetime.datetime.fromtimestamp(p["mt"], JST).strftime("%m/%d %H:%M")),
                 lots_s(p["lots"]), "%d<br>(円)" % p["mp"], "%d" % profit(p), side_s(p["side"]), yen_s(p["lots"] * UNIT[p["pair"]]),
                 rate_s(p["pair"], value_rate(p["pair"], p["side"])), yen_s(margin(p["pair"], p["side"], p["lots"])), "成行",
                 '<a href="%scyuumon/kessai.aspx?meigaraId=%s&amp;urikai=%d&amp;tatigyokuNo=%d">決済%s</a>' % (B, p["pair"], u, p["no"], side_s(u))]
        rows += "<tr>%s</tr>" % "".join("<td>%s</td>" % c for c in cells)
    for side in (1, -1):
        same = [p for p in ps if p["side"] == side]
        if pair and len(same) >= 2:
            bulk += ('<p>%s %s 合計 %s枚 <a href="%scyuumon/kessai.aspx?meigaraId=%s&amp;urikai=%d&amp;ikkatsu=1">一括</a></p>'
                     % (pair, side_s(side), lots_s(sum(p["lots"] for p in same)), B, pair, -side))
    return page("建玉一覧", '<h2>建玉一覧</h2><form method="get" action="%scyuumon/tatigyokuList.aspx">通貨ペア <select id="meigaraId" '
                'name="meigaraId">%s</select> <input type="submit" id="submit" value="表示"></form>%s<table id="Label1" border="1">'
                '<tr>%s</tr>%s</table><p>%d件</p>' % (B, opts, bulk, head, rows, len(ps)))


def settle(req, sess, a):
    url = B + "cyuumon/kessai.aspx"
    pair, u = req.args.get("meigaraId", ""), -1 if req.args.get("urikai") == "-1" else 1
    no = req.args.get("tatigyokuNo", "")
    ps = [p for p in a["pos"] if p["pair"] == pair and p["side"] == -u and (not no or str(p["no"]) == no)]
    step, msg = req.form.get("step", ""), ""
    if step == "order":
        tk = take_token(sess, req)
        ps = [p for p in a["pos"] if tk and p["no"] in tk["nos"]]
        if tk is None or sum(p["lots"] for p in ps) < tk["lots"] - 1e-9:
            return page("決済注文 結果", "<h2>決済注文 結果</h2><p>注文が失効しました。もう一度ご注文ください。</p>")
        left, total = tk["lots"], 0
        for p in sorted(ps, key=lambda p: p["no"]):
            mark(p)
            take = min(left, p["lots"])
            pr = profit(p, take)
            total += pr
            p["mp"] -= p["mp"] if take == p["lots"] else int(p["mp"] * take / p["lots"])
            p["lots"], left = round(p["lots"] - take, 1), round(left - take, 1)
            if p["lots"] <= 0:
                a["pos"].remove(p)
            if left <= 0:
                break
        a["balance"] += total
        a["realized"] += total
        return page("決済注文 結果", "<h2>決済注文 結果</h2><p>ご注文を受付いたしました。</p><p>%s 決済%s %s枚 決済損益 %s円</p>"
                    % (tk["pair"], side_s(tk["u"]), lots_s(tk["lots"]), yen_s(total)))
    if not ps:
        return page("決済注文", "<h2>決済注文</h2><p>決済できる建玉がありません。</p>")
    held = round(sum(p["lots"] for p in ps), 1)
    if step == "confirm":
        lots = parse_lots(req.form.get("maisuu", ""))
        if req.form.get("orderpass", "") != a["pw"]:
            msg = "取引パスワードが違います。"
        elif lots is None or lots > held + 1e-9:
            msg = "決済枚数が正しくありません（建玉 %s枚）。" % lots_s(held)
        else:
            tk = new_token(sess, nos=[p["no"] for p in ps], lots=lots, pair=pair, u=u)
            return page("決済注文 確認", "<h2>決済注文 確認</h2>" + confirm_form(url, tk, [
                ("通貨ペア", pair), ("売買", "決済" + side_s(u)), ("建玉番号", ",".join(str(p["no"]) for p in ps)),
                ("決済枚数", lots_s(lots)), ("執行条件", "成行"), ("現在レート", rate_s(pair, value_rate(pair, -u)))]))
    rows = "".join("<tr><td>%d</td><td>%s</td><td>%s</td><td>%s</td></tr>" % (p["no"], side_s(p["side"]), rate_s(pair, p["rate"]), lots_s(p["lots"])) for p in ps)
    return page("決済注文", '<h2>決済注文（成行）</h2><p class="err">%s</p><table border="1"><tr><th>建玉番号</th><th>売買</th><th>約定価格</th>'
                '<th>枚数</th></tr>%s</table><form method="post" action="%s"><input type="hidden" name="step" value="confirm">'
                '<input type="hidden" name="meigaraId" value="%s"><input type="hidden" name="urikai" value="%d"><input type="hidden" '
                'name="tatigyokuNo" value="%s">決済枚数 <input type="text" id="maisuu" name="maisuu" value="%s"> 枚<br>取引パスワード '
                '<input type="password" id="orderpass" name="orderpass"><br><input type="submit" id="kakunin" value="確認画面へ"></form>'
                % (msg, rows, url, esc(pair), u, esc(no), lots_s(held)))


def account_page(a):
    st = account(a)
    rows = [("預託保証金", yen_s(a["balance"]) + "円", "実質保証金", yen_s(st["equity"]) + "円"),
            ("必要保証金", yen_s(st["used"]) + "円", "預託保証金率", ("%.2f" % st["ratio"] if st["ratio"] is not None else "---") + "%"),
            ("レバレッジ", "%d倍" % LEVERAGE, "確定損益", yen_s(a["realized"]) + "円")]
    return page("口座管理", '<h2>口座状況</h2><table border="1">%s<tr><td colspan="4"><span>総合計損益</span> <span>%s</span> 円</td></tr></table>'
                % ("".join("<tr>%s</tr>" % "".join("<td>%s</td>" % c for c in r) for r in rows), yen_s(st["unreal"])))


def handle(req):
    p = req.path
    sid = req.cookies.get("ASP.NET_SessionId", "")
    sess = SESSIONS.get(sid)
    if p == "/__stub/mark":                       # for tests: the daily mark to market now
        for a in ACCOUNTS.values():
            for x in a["pos"]:
                mark(x, True)
        return server.Response("ok", content_type="text/plain")
    if not p.startswith(B):
        return server.redirect(B + "login.aspx")
    p = p[len(B):]
    if p == "login.aspx":
        return do_login(req) if req.method == "POST" else login_page(req)
    if p == "util/getRateManualByMeigaraIds.aspx":
        return rate_feed(req)
    if p == "util/sessionCheck.aspx":
        return server.Response("1" if sess else "0", content_type="text/plain")
    if p == "logoff.aspx":
        SESSIONS.pop(sid, None)
        return page("ログアウト", '<p>ログアウトしました。</p><a href="%slogin.aspx">ログイン画面へ</a>' % B)
    if sess is None:
        return server.redirect(B + "login.aspx") if p == "main.aspx" else lost()
    a = ACCOUNTS[sess["user"]]
    if p == "main.aspx":
        return server.Response(MAIN)
    if p == "topframe0.aspx":
        return header(sess["user"])
    if p == "price.aspx":
        return price_board()
    if p == "cyuumon/sinkicyuumon.aspx":
        return new_order(req, sess, a)
    if p == "cyuumon/tatigyokuList.aspx":
        return position_list(req, a)
    if p == "cyuumon/kessai.aspx":
        return settle(req, sess, a)
    if p == "kouza/kouzaJyoukyou.aspx":
        return account_page(a)
    return server.Response("not found", 404, "text/plain")
