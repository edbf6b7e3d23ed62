# Stand-in for Yjfx's (外貨ex) demo website d.gaikaex.net: login, the framed trading page with its menu,
# account, customer, order, position and settlement pages, the quote.txt rate feed and the XML order
# interface, doing the work on one demo account (ID yj0001, password demo1234, 1,000,000 JPY, 25倍コース).
import math, secrets, time
import server

HOSTS = ["d.gaikaex.net"]
SESSIONS = {}   # session id -> {"user": id, "keys": set of request keys}
ACCOUNTS = {"yj0001": {"id": "yj0001", "pw": "demo1234", "name": "デモ 太郎", "leverage": 25, "balance": 1000000, "positions": []}}
PAIRS = ["EUR/USD", "USD/JPY", "EUR/JPY", "AUD/JPY", "GBP/JPY", "NZD/JPY", "CAD/JPY", "CHF/JPY", "GBP/USD",
         "ZAR/JPY", "AUD/USD", "NZD/USD"]          # the pair code is the index + 1
NAMES = {"USD/JPY": "ドル/円", "EUR/JPY": "ユーロ/円", "EUR/USD": "ユーロ/ドル", "AUD/JPY": "豪ドル/円",
         "NZD/JPY": "ＮＺドル/円", "GBP/JPY": "ポンド/円", "CHF/JPY": "ｽｲｽﾌﾗﾝ/円", "CAD/JPY": "ｶﾅﾀﾞﾄﾞﾙ/円",
         "GBP/USD": "ポンド/ドル", "ZAR/JPY": "ランド/円", "AUD/USD": "豪ドル/ドル", "NZD/USD": "ＮＺドル/ドル"}
UNIT = 1000                                         # 1 Lot = 1,000 currency units
SV = "/servlet/lzca.pc."
TOP, ORDER, SETTLE = SV + "cfr001.servlet.CFr00101", SV + "cht001.servlet.CHt00101", SV + "cht002.servlet.CHt00201"
SETTLEALL, SUMMARY = SV + "cre008.servlet.CRe00801", SV + "cre007.servlet.CRe00701"
LOGIN_ERROR = "ご入力の外貨exデモ口座番号(ログインID)は存在しないか、パスワードが正しくありません。"
NO_ORDER = "注文を受付できません。"
SEQ = [0]
JS = """<script>
function submitForm(f, url, method, target, key) { var o = document.forms[f]; o.action = url; o.method = method;
  o.target = target; o.elements['KEY'].value = key; o.submit(); }
function _showSettleOrderList(p, o, s) { location.href = '%s?KEY=Ht00201&P001=' + p + '&P002=' + s; }
function _showSettleAllOrderList(p, s) { location.href = '%s?KEY=Re00801&P001=' + p + '&P002=' + s; }
</script>""" % (SETTLE, SETTLEALL)


def fmt(pair, v):
    return ("%.3f" if pair.endswith("JPY") else "%.5f") % v


def yen(v):
    return "￥{:,}".format(int(v))


def jpy(pair, positive):       # quote currency in yen: USD/JPY bid for a gain, ask for a loss
    return 1.0 if pair.endswith("JPY") else server.quote(pair[4:] + "/JPY")[0 if positive else 1]


def profit(pair, side, rate, amount, close=None):   # side 0 buy (closed at bid), 1 sell (closed at ask)
    if close is None:
        close = server.quote(pair)[side]
    x = ((close - rate) if side == 0 else (rate - close)) * amount
    return math.floor(round(x * jpy(pair, x > 0), 2))


def margin(acc, pair, amount):
    bid, ask = server.quote(pair)
    return math.ceil(amount * (bid + ask) / 2 * (jpy(pair, True) + jpy(pair, False)) / 2 / acc["leverage"])


def status(acc):
    pl = sum(profit(p["pair"], p["side"], p["rate"], p["amount"]) for p in acc["positions"])
    used = sum(margin(acc, p["pair"], p["amount"]) for p in acc["positions"])
    equity = acc["balance"] + pl
    return pl, equity, used, (equity / used * 100 if used else None)


def page(title, body, script=""):
    return server.Response('<!DOCTYPE html><html><head><meta charset="utf-8"><title>%s</title>%s</head>'
                           '<body><h1>%s</h1>%s</body></html>' % (title, script, title, body))


def table(head, rows, attrs=""):
    return "<table border=\"1\"%s><tr>%s</tr>%s</table>" % (
        attrs, "".join("<th>%s</th>" % h for h in head),
        "".join("<tr>%s</tr>" % (r if isinstance(r, str) else "".join("<td>%s</td>" % c for c in r)) for r in rows))


def xml(sess, st, msg, extra=""):
    key = newkey(sess) if sess else ""
    return server.Response("<?xml version='1.0' encoding='UTF-8'?>\n<data>\n<rkey>%s</rkey>\n<ct>%s</ct>\n"
                           "<st>%d</st>\n%s<messages>\n<message type='%d' code='1402000%d'>%s</message>\n"
                           "</messages>\n</data>\n" % (key, time.strftime("%Y%m%d%H%M%S"), st, extra,
                                                        2 if st == 0 else 1, st, msg),
                           content_type="text/xml; charset=utf-8")


def newkey(sess):
    key = time.strftime("%Y%m%d%H%M%S") + "%016d" % secrets.randbelow(10 ** 16)
    sess["keys"].add(key)
    return key


def login_page(err=""):
    return page("外貨ex デモ取引 ログイン", '<p class="error">%s</p><form name="loginForm" method="POST" '
                'action="%scot001.servlet.COt00102">口座番号(ログインID) <input type="text" id="P001" name="P001"><br>'
                'パスワード <input type="password" id="P002" name="P002"><br><input type="submit" id="loginBtn" '
                'name="loginBtn" value="ログイン"></form>' % (err, SV))


def pair_of(code):
    return PAIRS[int(code) - 1] if code.isdigit() and 1 <= int(code) <= len(PAIRS) else None


def amount_of(s):                  # currency units: a positive whole number of lots
    return int(s) if s.isdigit() and int(s) > 0 and int(s) % UNIT == 0 else None


def place(acc, sess, a):
    """The XML order interface: P005=0 a new order, P005=1 settling positions P004 by amounts P003."""
    if a.get("RKEY") not in sess["keys"]:
        return xml(sess, 1, "リクエストキーが正しくありません。")
    sess["keys"].discard(a["RKEY"])
    pair, side = pair_of(a.get("P001", "")), a.get("P002")
    if pair is None or side not in ("0", "1"):
        return xml(sess, 1, NO_ORDER)
    side, bid, ask, pm = int(side), *server.quote(pair), 0
    if a.get("P005") == "0":
        amount = amount_of(a.get("P003", ""))
        if amount is None:
            return xml(sess, 1, NO_ORDER + "（取引数量が正しくありません）")
        pl, equity, used, ratio = status(acc)
        if margin(acc, pair, amount) > equity - used:
            return xml(sess, 1, "取引数量が注文可能な余力を越えています。")
        SEQ[0] += 1
        price = ask if side == 0 else bid
        acc["positions"].append({"no": 1144149000 + SEQ[0], "pair": pair, "side": side, "amount": amount,
                                 "rate": price, "time": time.strftime("%Y/%m/%d %H:%M:%S")})
        oid = 1144149000 + SEQ[0]
    else:
        nos, amounts = a.get("P004", "").split(","), [amount_of(s) for s in a.get("P003", "").split(",")]
        byno = {str(p["no"]): p for p in acc["positions"]}
        if len(nos) != len(amounts) or len(set(nos)) != len(nos) or not all(
                n in byno and byno[n]["pair"] == pair and byno[n]["side"] == 1 - side and m and m <= byno[n]["amount"]
                for n, m in zip(nos, amounts)):
            return xml(sess, 1, NO_ORDER + "（決済対象ポジションが正しくありません）")
        price = bid if side == 1 else ask
        pm = settle(acc, [(byno[n], m) for n, m in zip(nos, amounts)], price)
        oid = nos[0]
    pl, equity, used, ratio = status(acc)
    return xml(sess, 0, "注文を受け付けました。", "<oid>%s</oid>\n<pm>%d</pm>\n<remainMarginAmount>%d</remainMarginAmount>\n"
               "<depositAmount>%d</depositAmount>\n<p>%s</p>\n<positionProfitLoss>%d</positionProfitLoss>\n"
               "<sc>lzca.pc.cht004</sc>\n" % (oid, pm, equity - used, acc["balance"], fmt(pair, price), pl))


def settle(acc, parts, price):
    """Closes amount m of each position at price; the realised profit goes to the balance."""
    total = 0
    for p, m in parts:
        total += profit(p["pair"], p["side"], p["rate"], m, price)
        p["amount"] -= m
    acc["balance"] += total
    acc["positions"] = [p for p in acc["positions"] if p["amount"] > 0]
    return total


def handle(req):
    p, a = req.path, req.args
    if p == "/quote.txt":
        t = time.strftime("%Y/%m/%d %H:%M:%S")
        return server.Response("".join("%d\t%s\t%s\t%s\t%s\t%s\r\n" % (i + 1, pr, t, fmt(pr, server.quote(pr)[0]),
                                       fmt(pr, server.quote(pr)[1]), NAMES[pr]) for i, pr in enumerate(PAIRS)),
                               content_type="text/plain; charset=utf-8")
    if p in ("/", "/servlet/login"):
        return login_page()
    if p == SV + "cot001.servlet.COt00102":
        acc = ACCOUNTS.get(a.get("P001", ""))
        if acc is None or acc["pw"] != a.get("P002"):
            return login_page(LOGIN_ERROR)
        sid = secrets.token_hex(16)
        SESSIONS[sid] = {"user": a["P001"], "keys": set()}
        res = server.redirect(TOP)
        res.cookies["JSESSIONID"] = sid
        return res
    sess = SESSIONS.get(req.cookies.get("JSESSIONID"))
    if p == "/servlet/alive":
        return server.Response("OK" if sess else "NG", content_type="text/plain")
    if p == "/servlet/logout":
        SESSIONS.pop(req.cookies.get("JSESSIONID"), None)
        res = page("ログアウト", '<p>ログアウトしました。</p><a href="/servlet/login">ログイン画面へ</a>')
        res.cookies["JSESSIONID"] = ""
        return res
    if sess is None:
        if p.startswith(SV + "cht100") or p.endswith("CHt00212"):
            return xml(None, 9, "セッションが切断されました。")
        if p == TOP and "M_CODE" not in a:
            return server.redirect("/servlet/login")
        return page("エラー", '<p>セッションが切断されました。再度ログインしてください。</p>'
                    '<a href="/servlet/login" target="_top">ログイン画面へ</a>')
    acc = ACCOUNTS[sess["user"]]
    name = p.rsplit(".", 1)[-1]
    if name == "CHt10099":
        return xml(sess, 0, "")
    if name in ("CHt10001", "CHt00212"):
        return place(acc, sess, a)
    if name not in PAGES:
        return server.Response("Not Found", 404, "text/plain")
    return PAGES[name](acc, a)


def top(acc, a):
    if a.get("M_CODE") == "SIDEMENU":
        return account(acc, a)
    rows = [(NAMES[pr], fmt(pr, server.quote(pr)[0]), fmt(pr, server.quote(pr)[1])) for pr in PAIRS]
    return page("外貨ex デモ取引", '<div id="priceboard">%s</div>'
                '<iframe name="mainMenu" src="%scmn001.servlet.CMn00101" width="180" height="400"></iframe>'
                '<iframe name="main_D" src="%s?M_CODE=SIDEMENU&amp;KEY=Fr00101" width="760" height="400"></iframe>'
                '<iframe name="customerInfo" src="%scch001.servlet.CCh00101?M_CODE=SIDEMENU&amp;KEY=Ch00101" '
                'width="940" height="90"></iframe>' % (table(("通貨ペア", "売値", "買値"), rows), SV, TOP, SV),
                "<script>setInterval(function () { var x = new XMLHttpRequest(); x.open('GET', '/servlet/alive', true);"
                "x.onreadystatechange = function () { if (x.readyState == 4 && x.status == 200 && x.responseText == 'NG')"
                " location.href = '/servlet/login'; }; x.send(null); }, 2000);</script>")


def menu(acc, a):
    links = [(TOP, "Fr00101", "口座状況照会"), (SV + "cre001.servlet.CRe00101", "Re00101", "ポジション照会"),
             (ORDER, "Ht00101", "新規注文"), (SUMMARY, "Re00701", "決済注文")]
    return page("メニュー", "".join('<a href="%s?M_CODE=SIDEMENU&amp;KEY=%s" target="main_D">%s</a><br>' % l for l in links)
                + '<a href="/servlet/logout?LOGOUT=0&amp;QUERYPARAMS=00;00" target="_top">ログアウト</a>',
                "<script>function _displayMainFrame(url, key) { parent.frames['main_D'].location.href = url + "
                "'?M_CODE=SIDEMENU&KEY=' + key; }</script>")


def customer(acc, a):
    return server.Response('<!DOCTYPE html><html><head><meta charset="utf-8"></head><body>%s</body></html>' % table(
        ("口座番号", "コース", "お客様名"), [(acc["id"], "%d倍コース" % acc["leverage"], acc["name"])], ' id="customer"'))


def account(acc, a):
    pl, equity, used, ratio = status(acc)
    rows = [("資産合計", yen(acc["balance"])), ("評価損益金", yen(pl)), ("出金依頼金額", yen(0)),
            ("有効証拠金額（資産合計＋評価損益金－出金依頼金額）", yen(equity)),
            ("使用中証拠金（取引証拠金＋注文中証拠金）", yen(used)), ("注文可能額", yen(equity - used)),
            ("証拠金維持率（有効証拠金÷取引証拠金）", "-%" if ratio is None else "%.2f%%" % ratio)]
    return page("口座状況照会", "<table border=\"1\">%s</table>" % "".join(
        "<tr><td>%s</td><td>%s</td></tr>" % r for r in rows))


def positions(acc, a):
    rows = [(p["no"], NAMES[p["pair"]], "買" if p["side"] == 0 else "売", "{:,}".format(p["amount"]),
             fmt(p["pair"], p["rate"]), p["time"], "{:,}".format(profit(p["pair"], p["side"], p["rate"], p["amount"])),
             '<a href="%s?P001=%d&amp;P002=%d">決済</a>' % (SETTLE, PAIRS.index(p["pair"]) + 1, p["side"]))
            for p in acc["positions"]] or ['<td colspan="8">該当するデータがありません</td>']
    return page("ポジション照会", table(("注文番号", "通貨ペア", "取引", "数量", "約定価格", "約定日時", "評価損益", "決済"), rows))


def order(acc, a):
    pair = pair_of(a.get("P001", "")) or "USD/JPY"
    opts = "".join('<option value="%d"%s>%s</option>' % (PAIRS.index(pr) + 1, " selected" if pr == pair else "", NAMES[pr])
                   for pr in NAMES)
    bid, ask = server.quote(pair)
    return page("新規注文", '<form name="frmMain" method="POST" action="%s"><input type="hidden" name="KEY" value="">'
                '通貨ペア <select id="P001" name="P001" onchange="submitForm(\'frmMain\', \'%s\', \'POST\', \'_self\', '
                '\'Ht00101\');">%s</select> 売値 <span id="bid">%s</span> 買値 <span id="ask">%s</span><br>'
                '取引数量 <input type="text" id="P003" name="P003" value="1"> Lot（1Lot＝1,000通貨）<br>'
                '<input type="button" value="確認画面へ" onclick="submitForm(\'frmMain\', \'%scht001.servlet.CHt00102\', '
                '\'POST\', \'_self\', \'Ht00102\');"></form>' % (ORDER, ORDER, opts, fmt(pair, bid), fmt(pair, ask), SV),
                JS)


def lots(s):                       # a lot count from a form field as currency units, None when not whole units
    try:
        v = round(float(s) * UNIT, 6)
    except ValueError:
        return None
    return int(v) if v > 0 and v == int(v) and int(v) % UNIT == 0 else None


def order_check(acc, a):
    pair, amount = pair_of(a.get("P001", "")), lots(a.get("P003", ""))
    if pair is None or amount is None:
        return page("注文確認", "<p>%s（取引数量が正しくありません）</p>" % NO_ORDER)
    need = margin(acc, pair, amount)
    pl, equity, used, ratio = status(acc)
    if need > equity - used:
        return page("注文確認", "<p>取引数量が注文可能な余力を越えています。</p>")
    return page("注文確認", table(("通貨ペア", "取引数量", "必要証拠金", "注文可能額"),
                                 [(NAMES[pair], "{:,}".format(amount), yen(need), yen(equity - used))]))


def summary(acc, a):
    rows = []
    for pr in PAIRS:
        code = PAIRS.index(pr) + 1
        for side in (0, 1):
            ps = [p for p in acc["positions"] if p["pair"] == pr and p["side"] == side]
            if ps:
                n = sum(p["amount"] for p in ps)
                rows.append((NAMES[pr], "買" if side == 0 else "売", fmt(pr, sum(p["rate"] * p["amount"] for p in ps) / n),
                             "{:,}".format(n), fmt(pr, server.quote(pr)[side]),
                             "{:,}".format(sum(profit(pr, side, p["rate"], p["amount"]) for p in ps)),
                             '<input type="button" value="決済" onclick="_showSettleOrderList(\'%d\', \'\', \'%d\');"><br>'
                             '<input type="button" value="全決済" onclick="_showSettleAllOrderList(\'%d\', \'%d\');">'
                             % (code, side, code, 1 - side)))
    rows = rows or ['<td colspan="7">該当するデータがありません</td>']
    return page("決済注文", table(("通貨ペア", "売買", "平均約定価格", "数量", "評価レート", "評価損益", "決済"), rows), JS)


def settle_list(acc, a):
    pair, side = pair_of(a.get("P001", "")), int(a.get("P002") == "1")
    rows = [(p["no"], p["time"], "<span>{:,}</span>".format(p["amount"]), "買" if side == 0 else "売",
             fmt(pair, p["rate"]), fmt(pair, server.quote(pair)[side]),
             "{:,}".format(profit(pair, side, p["rate"], p["amount"])),
             '<input type="hidden" name="N_%d" value="%d"><input type="text" name="Q_%d" value="" size="4"> Lot'
             % (p["no"], p["no"], p["no"])) for p in acc["positions"] if p["pair"] == pair and p["side"] == side]
    return page("決済注文入力", '<form name="frmMain" method="POST" action="%s"><input type="hidden" name="KEY" value="">'
                '<input type="hidden" name="P001" value="%s"><input type="hidden" name="P002" value="%d">%s'
                '<input type="button" value="確認画面へ" onclick="submitForm(\'frmMain\', \'%scht002.servlet.CHt00202\', '
                '\'POST\', \'_self\', \'Ht00203\');"></form>'
                % (SETTLE, a.get("P001", ""), side,
                   table(("注文番号", "約定日時", "注文数量", "売買", "約定価格", "評価レート", "評価損益", "決済数量"), rows),
                   SV), JS)


def settle_check(acc, a):
    pair, side = pair_of(a.get("P001", "")), int(a.get("P002") == "1")
    byno = {str(p["no"]): p for p in acc["positions"]}
    chosen = [(k[2:], a[k]) for k in a if k.startswith("Q_") and a[k].strip() not in ("", "0")]
    if not chosen:
        return page("決済注文確認", "<p>決済対象ポジションを選択して下さい。</p>")
    parts = [(byno.get(n), lots(v)) for n, v in chosen]
    if not all(p and m and p["pair"] == pair and p["side"] == side and m <= p["amount"] for p, m in parts):
        return page("決済注文確認", "<p>%s（決済数量が正しくありません）</p>" % NO_ORDER)
    return page("決済注文確認", table(("注文番号", "通貨ペア", "売買", "決済数量"),
                                     [(p["no"], NAMES[pair], "買" if side == 0 else "売", "{:,}".format(m)) for p, m in parts]))


def settle_all(acc, a):            # P002: the closing order's side (1 sell closes buys, 0 buy closes sells)
    pair, oside = pair_of(a.get("P001", "")), int(a.get("P002") == "1")
    ps = [p for p in acc["positions"] if p["pair"] == pair and p["side"] == 1 - oside]
    return page("全決済注文確認", '<form name="frmMain" method="POST" action="%scre008.servlet.CRe00802">'
                '<input type="hidden" name="P001" value="%s"><input type="hidden" name="P002" value="%d">%s'
                '<input type="submit" id="EXEC" name="EXEC" value="全決済注文"></form>'
                % (SV, a.get("P001", ""), oside, table(("注文番号", "通貨ペア", "売買", "数量"), [
                    (p["no"], NAMES[pair], "買" if p["side"] == 0 else "売", "{:,}".format(p["amount"])) for p in ps])))


def settle_all_exec(acc, a):
    pair, oside = pair_of(a.get("P001", "")), int(a.get("P002") == "1")
    ps = [p for p in acc["positions"] if p["pair"] == pair and p["side"] == 1 - oside]
    if not ps:
        return page("全決済注文", "<p>%s（決済対象ポジションがありません）</p>" % NO_ORDER)
    pm = settle(acc, [(p, p["amount"]) for p in ps], server.quote(pair)[1 - oside])
    return page("全決済注文", "<p>全決済注文受付完了</p><p>決済損益 %s</p>" % yen(pm))


PAGES = {"CFr00101": top, "CMn00101": menu, "CCh00101": customer, "CRe00101": positions, "CHt00101": order,
         "CHt00102": order_check, "CRe00701": summary, "CHt00201": settle_list, "CHt00202": settle_check,
         "CRe00801": settle_all, "CRe00802": settle_all_exec}
