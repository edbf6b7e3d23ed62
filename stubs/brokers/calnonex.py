# Stand-in for Calnonex's demo FX website (demo.calnonex.co.jp/fxcwebpresen-otc): login, the top page (rate board,
# menu, iframe "main"), streaming orders, positions, settlement, group settlement, the account and logout, as
# Calnonex reads them. Demo account: 口座番号 90000001, password demo1234. 1 Lot = 1,000 currency units.
import datetime, json, math, secrets
import server

HOSTS = ["demo.calnonex.co.jp"]
SESSIONS = {}
B = "/fxcwebpresen-otc/"
PAIRS = ["USD/JPY", "EUR/JPY", "GBP/JPY", "AUD/JPY", "NZD/JPY", "CAD/JPY", "CHF/JPY", "SGD/JPY", "EUR/USD", "GBP/USD",
         "AUD/USD", "ZAR/JPY", "HKD/JPY"]
UNIT = 1000
LEVERAGE = 25
ACCOUNTS = {"90000001": {"pw": "demo1234", "balance": 1000000, "start": 1000000, "pos": [], "no": 0, "result": ""}}
JST = datetime.timezone(datetime.timedelta(hours=9))
SIDE = {"BUY": "買", "SELL": "売"}


def rate_s(pair, x):
    return ("%.3f" if pair.endswith("JPY") else "%.5f") % x


def yen_s(x):
    return "¥{:,}".format(int(x))


def num_s(x):
    return "{:,}".format(int(x))


def mid(pair):
    bid, ask = server.quote(pair)
    return (bid + ask) / 2


def close_rate(pair, side):
    """A buy is valued and closed at the bid, a sell at the ask."""
    bid, ask = server.quote(pair)
    return bid if side == "BUY" else ask


def pl(pair, side, units, open_rate, rate):
    """Profit in yen: counter-currency profit at the counter currency's mid yen rate, to 2 places, then floored."""
    x = (rate - open_rate) * units * (1 if side == "BUY" else -1)
    if not pair.endswith("JPY"):
        x *= mid(pair[4:] + "/JPY")
    return math.floor(round(x, 2))


def profit(p):
    return pl(p["pair"], p["side"], p["units"], p["rate"], close_rate(p["pair"], p["side"]))


def margin(positions):
    """Required margin: units x the base currency's yen rate (bid for buys, ask for sells) / leverage, per position
    rounded up; for each pair only the larger of the buy and sell sides counts."""
    side = {}
    for p in positions:
        k = (p["pair"], p["side"])
        side[k] = side.get(k, 0) + math.ceil(p["units"] * close_rate(p["pair"][:3] + "/JPY", p["side"]) / LEVERAGE)
    return sum(max(side.get((pair, "BUY"), 0), side.get((pair, "SELL"), 0)) for pair in PAIRS)


def account(a):
    pl_sum = sum(profit(p) for p in a["pos"])
    m = margin(a["pos"])
    eq = a["balance"] + pl_sum
    return pl_sum, eq, m


def page(title, body, script=""):
    return server.Response('<!DOCTYPE html><html><head><meta charset="utf-8"><title>%s</title></head><body>%s%s</body>'
                           '</html>' % (title, body, "<script>%s</script>" % script if script else ""))


def msg_page(title, text):
    return page(title, '<h3>%s</h3><p class="error">%s</p><p><a href="ListContract.do">建玉照会へ</a></p>' % (title, text))


def login_page(errors=(), note=""):
    err = "".join('<li class="error">%s</li>' % e for e in errors)
    return page("ログイン | Calnonex FX デモ", '<h2>Calnonex FX デモ取引 ログイン</h2>%s<ul>%s</ul>'
                '<form name="LoginForm" action="Login.do" method="post"><table>'
                '<tr><th>口座番号</th><td><input type="text" id="loginId" name="loginId" value=""></td></tr>'
                '<tr><th>パスワード</th><td><input type="password" id="password" name="password" value=""></td></tr>'
                '</table><input type="button" value="ログイン" onclick="doLogin()"></form>'
                % ("<p>%s</p>" % note if note else "", err),
                "function doLogin(){document.forms['LoginForm'].submit();}")


def login(req):
    uid, pw = req.form.get("loginId", "").strip(), req.form.get("password", "")
    errors = [e for e, v in (("ユーザーID:必須入力です。", uid), ("パスワード:必須入力です。", pw)) if not v]
    if not errors and (uid not in ACCOUNTS or ACCOUNTS[uid]["pw"] != pw):
        errors = ["口座番号またはパスワードが正しくありません。"]
    if errors:
        return login_page(errors)
    sid = secrets.token_hex(16)
    SESSIONS[sid] = uid
    res = server.redirect(B + "Frameset.do")
    res.cookies["JSESSIONID"] = sid
    return res


def split_rate(s):
    return s[:-3], s[-3:-1], s[-1]


def frameset(uid):
    rows = ""
    for n, pair in enumerate(PAIRS, 1):
        cells = ""
        for side, r in zip(("bid", "ask"), server.quote(pair)):
            h, t, f = split_rate(rate_s(pair, r))
            cells += ('<td class="%s">%s <span id="%sPriceHead%d">%s</span><span id="%sPriceTail%d" class="big">%s</span>'
                      '<span id="%sPriceFraction%d">%s</span></td>' % (side, "売" if side == "bid" else "買", side, n, h,
                                                                       side, n, t, side, n, f))
        rows += '<tr><td><a id="currencyPair%d" href="StreamingOrder.do?productId=%s" target="main">%s</a></td>%s</tr>' % (
            n, pair.replace("/", "%2F"), pair, cells)
    body = ('<div id="header"><b>Calnonex FX デモ取引</b> 口座番号 %s <a href="Logout.do" target="_top">ログアウト</a></div>'
            '<ul id="gmenu"><li><a id="gmenu1" href="ViewAccountBalance.do" target="main">口座状況</a></li>'
            '<li><a id="gmenu2" href="StreamingOrder.do?productId=USD%%2FJPY" target="main">新規注文</a></li>'
            '<li><a id="gmenu3" href="ListContract.do" target="main">建玉照会</a></li>'
            '<li id="groupsettlement"><a href="ListGroupSettlement.do" target="main">一括決済</a></li></ul>'
            '<table id="rateBoard">%s</table>'
            '<iframe name="main" src="ViewAccountBalance.do" width="100%%" height="600"></iframe>' % (uid, rows))
    # The rate board is refreshed from GetRate.do every second; when the session is gone the page returns to the login.
    script = """
function setRate(side, n, s) {
  var h = document.getElementById(side + 'PriceHead' + n), t = document.getElementById(side + 'PriceTail' + n),
      f = document.getElementById(side + 'PriceFraction' + n);
  var old = parseFloat((h.innerText + t.innerText + f.innerText).replace(/[^0-9.]/g, ''));
  var v = parseFloat(s), mark = v > old ? '\\u25B2' : (v < old ? '\\u25BC' : '');
  h.innerText = s.substring(0, s.length - 3); t.innerText = s.substring(s.length - 3, s.length - 1);
  f.innerText = s.substring(s.length - 1) + mark;
}
function refreshRates() {
  var x = new XMLHttpRequest();
  x.open('GET', '%sGetRate.do', true);
  x.onreadystatechange = function () {
    if (x.readyState != 4 || x.status != 200) return;
    var r = JSON.parse(x.responseText);
    if (r.st != 0) { location.href = '%sLogin.do?timeout=1'; return; }
    for (var i = 0; i < r.rates.length; i++) { setRate('bid', i + 1, r.rates[i][0]); setRate('ask', i + 1, r.rates[i][1]); }
  };
  x.send(null);
}
setInterval(refreshRates, 1000);
""" % (B, B)
    return page("Calnonex FX デモ取引", body, script)


def pair_options(selected, blank=False):
    return ('<option value="">全て</option>' if blank else "") + "".join(
        '<option value="%s"%s>%s</option>' % (p, " selected" if p == selected else "", p) for p in PAIRS)


def order_page(pair):
    body = ('<h3>新規注文(ストリーミング)</h3><form name="OrderForm" action="StreamingOrder.do" method="post"><table>'
            '<tr><th>通貨ペア</th><td><select id="productId" name="productId" onchange="onChangeCurrencyPair()">%s'
            '</select></td></tr><tr><th>注文数量</th><td><input type="text" name="orderAmount" value="1" size="6"> Lot'
            '(1Lot=1,000通貨)</td></tr></table><input type="hidden" name="buySellType" value="">'
            '<p><input type="checkbox" id="agreed" name="agreed" value="on">表示レートでの即時発注に同意する</p>'
            '<input type="button" id="bidPanel" value="売" onclick="doOrder(\'SELL\')"> <span id="bidRate"></span> '
            '<input type="button" id="askPanel" value="買" onclick="doOrder(\'BUY\')"> <span id="askRate"></span>'
            '</form>' % pair_options(pair))
    script = """
function rateOf(side, n) {
  var d = parent.document;
  return d.getElementById(side + 'PriceHead' + n).innerText + d.getElementById(side + 'PriceTail' + n).innerText +
         d.getElementById(side + 'PriceFraction' + n).innerText.replace(/[^0-9]/g, '');
}
function showRate() {
  var n = document.getElementById('productId').selectedIndex + 1;
  document.getElementById('bidRate').innerText = rateOf('bid', n);
  document.getElementById('askRate').innerText = rateOf('ask', n);
}
function onChangeCurrencyPair() { document.getElementById('agreed').checked = false; showRate(); }
function doOrder(side) {
  if (!document.getElementById('agreed').checked) { alert('発注への同意にチェックしてください。'); return; }
  var f = document.forms['OrderForm']; f.elements['buySellType'].value = side; f.submit();
}
setInterval(showRate, 1000);
"""
    return page("新規注文", body, script)


def result_page(rows):
    """The order desk's answer: rows of (pair, side, units, rate, no, realised profit or None)."""
    tr = "".join("<tr><td>%s</td><td>%s</td><td>%s</td><td>%s</td><td>%s</td><td>%s</td></tr>" % (
        r[0], SIDE[r[1]], num_s(r[2]), rate_s(r[0], r[3]), r[4], "" if r[5] is None else yen_s(r[5])) for r in rows)
    return page("注文結果", '<h3>注文結果</h3><p>下記条件で注文を執行しました。</p><table class="list"><thead><tr><th>通貨ペア'
                '</th><th>売買</th><th>約定数量</th><th>約定価格</th><th>建玉番号</th><th>決済損益</th></tr></thead><tbody>%s'
                '</tbody></table><p><a href="ListContract.do">建玉照会へ</a></p>' % tr)


def units_of(s):
    """Lots typed in a field to currency units; None unless a positive whole number of units."""
    try:
        u = float(s.replace(",", "")) * UNIT
    except ValueError:
        return None
    return int(round(u)) if u > 0 and abs(u - round(u)) < 1e-6 else None


def new_order(a, req):
    pair, side, units = req.form.get("productId"), req.form.get("buySellType"), units_of(req.form.get("orderAmount", ""))
    if pair not in PAIRS or side not in SIDE:
        return msg_page("注文エラー", "注文内容が正しくありません。")
    if units is None:
        return msg_page("注文エラー", "注文数量:正しい数量を入力してください。")
    if req.form.get("agreed") != "on":
        return msg_page("注文エラー", "発注への同意にチェックしてください。")
    bid, ask = server.quote(pair)
    p = {"no": a["no"] + 1, "pair": pair, "side": side, "units": units, "rate": ask if side == "BUY" else bid,
         "time": datetime.datetime.now(JST).strftime("%Y/%m/%d %H:%M:%S")}
    pl_sum, eq, m = account(a)
    if margin(a["pos"] + [p]) > eq:
        return msg_page("注文エラー", "発注可能額が足りません。")
    a["no"] += 1
    a["pos"].append(p)
    return result_page([(pair, side, units, p["rate"], p["no"], None)])


def settle(a, plan):
    """Closes (position, units) pairs at the current rate; the realised profit goes to the balance."""
    rows = []
    for p, units in plan:
        r = close_rate(p["pair"], p["side"])
        got = pl(p["pair"], p["side"], units, p["rate"], r)
        a["balance"] += got
        p["units"] -= units
        rows.append((p["pair"], "SELL" if p["side"] == "BUY" else "BUY", units, r, p["no"], got))
    a["pos"] = [p for p in a["pos"] if p["units"] > 0]
    return result_page(rows)


def list_contract(a, q):
    pair, side = q.get("searchProductId", ""), q.get("searchBuySellType", "")
    size = int(q.get("pageSize", "20")) if q.get("pageSize", "20") in ("10", "20", "50", "100") else 20
    pos = [p for p in a["pos"] if pair in ("", p["pair"]) and side in ("", p["side"])]
    pages = max(1, -(-len(pos) // size))
    page_no = min(max(1, int(q.get("page", "1")) if q.get("page", "1").isdigit() else 1), pages)
    rows = ""
    for p in pos[(page_no - 1) * size:page_no * size]:
        got, r = profit(p), close_rate(p["pair"], p["side"])
        rows += ('<tr><td>%s</td><td>%s</td><td>%s</td><td>%s</td><td>%s</td><td><a href="javascript:void(0)" '
                 'onclick="openPlPanel(\'%d\',\'%s\',\'%d\',\'¥0\')">%s</a></td><td>%d</td><td>%s</td>'
                 '<td><input type="text" name="settleAmount_%d" value="" size="5"></td></tr>' % (
                     p["pair"], SIDE[p["side"]], num_s(p["units"]), rate_s(p["pair"], p["rate"]), rate_s(p["pair"], r),
                     p["no"], p["pair"], got, yen_s(got), p["no"], p["time"], p["no"]))
    link = "ListContract.do?searchProductId=%s&amp;searchBuySellType=%s&amp;pageSize=%d&amp;page=" % (
        pair.replace("/", "%2F"), side, size)
    nav = ('<a href="%s%d">前へ</a> ' % (link, page_no - 1) if page_no > 1 else "") + "%d / %d" % (page_no, pages) + (
        ' <a href="%s%d">次へ</a>' % (link, page_no + 1) if page_no < pages else "")
    sizes = "".join('<option value="%s"%s>%s件</option>' % (s, " selected" if int(s) == size else "", s)
                    for s in ("10", "20", "50", "100"))
    body = ('<h3>建玉照会</h3><form name="SearchForm" action="ListContract.do" method="get">通貨ペア <select '
            'id="searchProductId" name="searchProductId">%s</select> 売買 <select id="searchBuySellType" '
            'name="searchBuySellType"><option value="">全て</option><option value="BUY"%s>買</option><option '
            'value="SELL"%s>売</option></select> 表示件数 <select id="pageSize" name="pageSize">%s</select> '
            '<input type="submit" id="display" value="表示"></form>'
            '<form id="ListContractForm" name="ListContractForm" action="SettlementStreamingOrder.do" method="post">'
            '<table class="list"><thead><tr><th>通貨ペア</th><th>売買</th><th>建玉数量</th><th>約定価格</th><th>評価価格'
            '</th><th>総評価損益</th><th>建玉番号</th><th>約定日時</th><th>決済数量(Lot)</th></tr></thead><tbody>%s</tbody>'
            '</table>%s<p>%s</p><input type="submit" id="gotoStreamingOrder" value="決済注文へ"></form>'
            '<div id="plPanel"></div>' % (
                pair_options(pair, True), " selected" if side == "BUY" else "", " selected" if side == "SELL" else "",
                sizes, rows, "" if pos else "<p>該当する建玉はありません。</p>", nav))
    script = ("function openPlPanel(no, pair, pl, swap) { document.getElementById('plPanel').innerText = "
              "'建玉番号 ' + no + ' ' + pair + ' 為替損益 ' + pl + '円 スワップ ' + swap; }")
    return page("建玉照会", body, script)


def settle_plan(a, form):
    """(position, units) from the settleAmount_N fields, or an error text."""
    plan, byno = [], {str(p["no"]): p for p in a["pos"]}
    for k, v in sorted(form.items()):
        if not k.startswith("settleAmount_") or not v.strip():
            continue
        p, units = byno.get(k[13:]), units_of(v)
        if p is None:
            return "注文が失効しました。建玉が見つかりません。"
        if units is None or units > p["units"]:
            return "決済数量:建玉数量以下の正しい数量を入力してください。"
        plan.append((p, units))
    if not plan:
        return "決済数量を入力してください。"
    if len({(p["pair"], p["side"]) for p, u in plan}) > 1:
        return "同じ通貨ペア・売買の建玉を選択してください。"
    return plan


def settle_order_page(a, form):
    plan = settle_plan(a, form)
    if isinstance(plan, str):
        return msg_page("決済注文", plan)
    pair = plan[0][0]["pair"]
    rows = "".join('<tr><td>%d</td><td>%s</td><td>%s</td><td>%s</td><td>%s</td></tr>' % (
        p["no"], p["pair"], SIDE[p["side"]], rate_s(pair, p["rate"]), num_s(u)) for p, u in plan)
    hidden = "".join('<input type="hidden" name="settleAmount_%d" value="%s">' % (p["no"], u / UNIT) for p, u in plan)
    bid, ask = server.quote(pair)
    body = ('<h3>決済注文(ストリーミング)</h3><table class="list"><thead><tr><th>建玉番号</th><th>通貨ペア</th><th>売買</th>'
            '<th>約定価格</th><th>決済数量</th></tr></thead><tbody>%s</tbody></table>'
            '<form name="SettleForm" action="SettlementOrder.do" method="post">%s<input type="hidden" name="buySellType" '
            'value=""><p><input type="checkbox" id="agreed" name="agreed" value="on">表示レートでの即時決済に同意する</p>'
            '<input type="button" id="bidPanel" value="売 %s" onclick="doSettle(\'SELL\')"> '
            '<input type="button" id="askPanel" value="買 %s" onclick="doSettle(\'BUY\')"></form>' % (
                rows, hidden, rate_s(pair, bid), rate_s(pair, ask)))
    script = """
function doSettle(side) {
  if (!document.getElementById('agreed').checked) { alert('決済への同意にチェックしてください。'); return; }
  var f = document.forms['SettleForm']; f.elements['buySellType'].value = side; f.submit();
}
"""
    return page("決済注文", body, script)


def settle_order(a, form):
    plan = settle_plan(a, form)
    if isinstance(plan, str):
        return msg_page("決済注文", plan)
    if form.get("agreed") != "on":
        return msg_page("決済注文", "決済への同意にチェックしてください。")
    if form.get("buySellType") != ("SELL" if plan[0][0]["side"] == "BUY" else "BUY"):
        return msg_page("決済注文", "注文が失効しました。売買区分が建玉と合いません。")
    return settle(a, plan)


def groups(a):
    g = {}
    for p in a["pos"]:
        g.setdefault((p["pair"], p["side"]), []).append(p)
    return [(k, g[k]) for k in sorted(g, key=lambda k: (PAIRS.index(k[0]), k[1]))]


def list_group(a):
    rows = ""
    for (pair, side), ps in groups(a):
        units = sum(p["units"] for p in ps)
        avg = sum(p["rate"] * p["units"] for p in ps) / units
        rows += ('<tr><td>%s</td><td>%s</td><td>%s</td><td>%s</td><td>%s</td><td><a href="ViewGroupSettlement.do?'
                 'productId=%s&amp;buySellType=%s">一括決済</a></td></tr>' % (
                     pair, SIDE[side], num_s(units), ("%.4f" if pair.endswith("JPY") else "%.6f") % avg,
                     yen_s(sum(profit(p) for p in ps)), pair.replace("/", "%2F"), side))
    rows = rows or '<tr><td colspan="6">建玉はありません。</td></tr>'
    return page("一括決済", '<h3>一括決済</h3><table class="list"><thead><tr><th>通貨ペア</th><th>売買</th><th>建玉数量</th>'
                '<th>平均約定価格</th><th>総評価損益</th><th>決済</th></tr></thead><tbody>%s</tbody></table>' % rows)


def view_group(a, q):
    pair, side = q.get("productId"), q.get("buySellType")
    ps = [p for p in a["pos"] if p["pair"] == pair and p["side"] == side]
    if not ps:
        return msg_page("一括決済", "決済対象の建玉がありません。")
    rows = "".join("<tr><td>%d</td><td>%s</td><td>%s</td><td>%s</td><td>%s</td></tr>" % (
        p["no"], pair, SIDE[side], num_s(p["units"]), rate_s(pair, p["rate"])) for p in ps)
    body = ('<h3>一括決済 確認</h3><p>%s %sの建玉 %s通貨をすべて決済します。</p><table class="list"><thead><tr><th>建玉番号</th>'
            '<th>通貨ペア</th><th>売買</th><th>建玉数量</th><th>約定価格</th></tr></thead><tbody>%s</tbody></table>'
            '<form name="GroupSettlementForm" action="GroupSettlement.do" method="post"><input type="hidden" '
            'name="productId" value="%s"><input type="hidden" name="buySellType" value="%s"><input type="submit" '
            'id="doGroupSettlement" value="一括決済を実行"></form>' % (pair, SIDE[side], num_s(sum(p["units"] for p in ps)),
                                                                  rows, pair, side))
    return page("一括決済", body)


def group_settle(a, form):
    ps = [p for p in a["pos"] if p["pair"] == form.get("productId") and p["side"] == form.get("buySellType")]
    if not ps:
        return msg_page("一括決済", "注文が失効しました。決済対象の建玉がありません。")
    return settle(a, [(p, p["units"]) for p in ps])


def balance_page(a):
    pl_sum, eq, m = account(a)
    cells = lambda items: "".join("<tr><td>%s</td><td>%s</td></tr>" % kv for kv in items)
    t1 = cells([("口座維持率", ("%.2f%%" % (eq / m * 100)) if m else "---%"), ("有効証拠金", yen_s(eq)),
                ("必要証拠金", yen_s(m)), ("発注可能額", yen_s(max(0, eq - m))), ("ロスカット基準額", yen_s(math.ceil(m / 2)))])
    t2 = cells([("前日口座残高", yen_s(a["start"])), ("口座残高", yen_s(a["balance"])),
                ("本日決済損益", yen_s(a["balance"] - a["start"])), ("未決済スワップ", yen_s(0)), ("評価損益", yen_s(pl_sum)),
                ("総評価損益", yen_s(pl_sum))])
    return page("口座状況", '<h3>口座状況</h3><table class="account"><thead><tr><th colspan="2">口座維持率</th></tr></thead>'
                '<tbody>%s</tbody></table><table class="account"><thead><tr><th colspan="2">証拠金詳細</th></tr></thead>'
                '<tbody>%s</tbody></table>' % (t1, t2))


def handle(req):
    p = req.path[len(B):] if req.path.startswith(B) else ""
    if p == "Login.do":
        if req.method == "POST":
            return login(req)
        return login_page(note="セッションの有効期限が切れました。再度ログインしてください。" if req.query.get("timeout") else "")
    uid = SESSIONS.get(req.cookies.get("JSESSIONID", ""))
    if p == "Logout.do":
        SESSIONS.pop(req.cookies.get("JSESSIONID", ""), None)
        return server.redirect(B + "Login.do")
    if p == "GetRate.do":
        rates = [[rate_s(x, r) for r in server.quote(x)] for x in PAIRS] if uid else []
        return server.Response(json.dumps({"st": 0 if uid else 1, "rates": rates}), content_type="application/json")
    if uid is None:
        return server.redirect(B + "Login.do?timeout=1")
    a = ACCOUNTS[uid]
    if p == "Frameset.do":
        return frameset(uid)
    if p == "ViewAccountBalance.do":
        return balance_page(a)
    if p == "StreamingOrder.do":
        return new_order(a, req) if req.method == "POST" else order_page(req.query.get("productId", "USD/JPY"))
    if p == "ListContract.do":
        return list_contract(a, req.args)
    if p == "SettlementStreamingOrder.do":
        return settle_order_page(a, req.form)
    if p == "SettlementOrder.do":
        return settle_order(a, req.form)
    if p == "ListGroupSettlement.do":
        return list_group(a)
    if p == "ViewGroupSettlement.do":
        return view_group(a, req.query)
    if p == "GroupSettlement.do":
        return group_settle(a, req.form)
    return server.Response("Not Found", 404, "text/plain")
