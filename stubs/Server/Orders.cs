// Part of the server stand-in for the app's backend: customers, orders, address and pay pages, plans, sharing, kiosk messages, feedback, speech.
using System.Text;
using Microsoft.AspNetCore.Http;
using static ServerApp;

internal static class Orders
{
    public static void Register(Dictionary<string, Func<Req, IResult>> a)
    {
        a["cuslist"] = r => Content.Xml("x", r.B.Db.Rows("SELECT id, title, phone, address FROM customers WHERE username=$0 ORDER BY id", r["username"]));
        a["addcustomer"] = r =>
        {
            if (!User(r, r["username"])) return Text("-1*账号不存在");
            if (r["customername"].Trim() == "") return Text("-1*请输入客户姓名");
            r.B.Db.Exec("INSERT INTO customers(username, title, phone, address) VALUES($0,$1,$2,$3)", r["username"], r["customername"], r["customerphone"], r["customeraddress"]);
            return Text("1");
        };
        a["editcustomer"] = r =>
        {
            if (r.B.Db.Row("SELECT id FROM customers WHERE id=$0", r["id"]) == null) return Text("-1*客户不存在");
            r.B.Db.Exec("UPDATE customers SET title=$1, phone=$2, address=$3 WHERE id=$0", r["id"], r["customername"], r["customerphone"], r["customeraddress"]);
            return Text("1");
        };
        a["delcustomer"] = r =>
        {
            if (r.B.Db.Row("SELECT id FROM customers WHERE id=$0 AND username=$1", r["cid"], r["username"]) == null) return Text("-1*客户不存在");
            r.B.Db.Exec("DELETE FROM customers WHERE id=$0", r["cid"]);
            return Text("1");
        };
        a["order2add"] = OrderAdd;
        a["orderlist"] = OrderList;
        a["orderinfo"] = OrderInfo;
        a["orderdel"] = r =>
        {
            var o = r.B.Db.Row("SELECT * FROM orders WHERE id=$0 AND username=$1", r["id"], r["username"]);
            if (o == null) return Text("-1*订单不存在");
            r.B.Db.Exec("DELETE FROM orders WHERE id=$0", r["id"]);
            return Text("1*订单" + o["orderid"] + "已删除");
        };
        a["ordergetcode"] = r =>
        {
            if (!User(r, r["username"])) return Text("-1*账号不存在");
            string code = Md5(r["username"] + r["uuid"] + Guid.NewGuid()).Substring(0, 16);
            r.B.Db.Exec("INSERT INTO addresses(code, username, uuid) VALUES($0,$1,$2)", code, r["username"], r["uuid"]);
            Console.WriteLine("Address page (QR) for " + r["username"] + ": " + r.Base + "/addr/" + code);
            return Text("1*" + r.Base + "/addr/" + code);
        };
        a["userPostPlan"] = r =>
        {
            if (!User(r, r["username"])) return Text("-1*账号不存在");
            var file = r.Bin("file");
            if (file == null || r["scene_number"] == "") return Text("-1*方案数据不完整");
            long n = r.B.Db.Rows("SELECT id FROM plans WHERE username=$0 AND scene=$1", r["username"], r["scene_number"]).Count;
            r.B.Db.Exec("INSERT INTO plans(username, scene, title, thumb, file) VALUES($0,$1,$2,$3,$4)", r["username"], r["scene_number"],
                "方案" + (n + 1), r.Bin("thumb") == null ? null : r.B.Db.SaveFile("thumb.jpg", r.Bin("thumb")), r.B.Db.SaveFile("plan.zip", file));
            return Text("1");
        };
        a["userGetPlan"] = r =>
        {
            var rows = r.B.Db.Rows("SELECT id, title, thumb, file FROM plans WHERE username=$0 AND scene=$1 ORDER BY id", r["username"], r["scene_number"]);
            foreach (var p in rows)
            {
                p["thumb"] = p["thumb"] == null ? "" : r.Base + "/u/" + p["thumb"] + "/thumb" + p["thumb"] + ".jpg";   // a name of its own: the app caches thumbs by file name
                p["file"] = r.Base + "/u/" + p["file"] + "/plan.zip";
            }
            return Content.Xml("x", rows);
        };
        a["userGetPlanOnce"] = r =>
        {
            var p = r.B.Db.Row("SELECT p.id, f.data FROM plans p JOIN files f ON f.id = p.file WHERE p.username=$0 AND p.scene=$1 ORDER BY p.id DESC LIMIT 1", r["username"], r["scene_number"]);
            if (p == null) return Text("-1*没有找到方案");
            return Text("1*" + p["id"] + "*" + Convert.ToBase64String((byte[])p["data"]));
        };
        a["userDelPlan"] = r =>
        {
            var p = r.B.Db.Row("SELECT * FROM plans WHERE id=$0", r["id"]);
            if (p == null) return Text("-1*方案不存在");
            r.B.Db.Exec("DELETE FROM plans WHERE id=$0", r["id"]);
            r.B.Db.Exec("DELETE FROM files WHERE id IN ($0, $1)", p["thumb"], p["file"]);
            return Text("1");
        };
        a["uploadvr"] = r => UploadVR(r, new[] { "up", "down", "left", "right", "front", "back" });
        a["uploadoutvr"] = r => UploadVR(r, new[] { "up", "left", "right", "front", "back" });
        a["layoutShare"] = r =>
        {
            if (!User(r, r["username"])) return Text("-1*账号不存在");
            if (r["content"] == "") return Text("-1*没有分享内容");
            long id = r.B.Db.Exec("INSERT INTO shares(username, kind, scene, content, files) VALUES($0,'layout',$1,$2,$3)", r["username"], r["scene_id"], r["content"], r["address"] + "|" + r["size"]);
            return Text("1*" + r.Base + "/bluecfront/api/share?id=" + id);
        };
        a["share"] = SharePage;
        a["myhehuoren"] = Team;
        // the kiosk reads a message's time as Unix seconds
        a["pushMessage"] = r => Content.Xml("x", r.B.Db.Rows("SELECT id, title, url, style, time FROM messages WHERE groupid=$0 AND id > $1 ORDER BY id",
            r["groupid"], long.TryParse(r["id"], out var last) ? last : 0).Select(m =>
            {
                if (DateTime.TryParse(Convert.ToString(m["time"]), out var d)) m["time"] = new DateTimeOffset(d).ToUnixTimeSeconds().ToString();
                return m;
            }));
        a["Message"] = r =>
        {
            var m = r.B.Db.Row("SELECT * FROM messages WHERE id=$0 AND groupid=$1", r["id"], r["groupid"]);
            if (m == null) return Text("-1*消息不存在");
            string thumbs = string.Join("|", Convert.ToString(m["thumb"]).Split('|', StringSplitOptions.RemoveEmptyEntries).Select(t => t.Contains("://") ? t : r.Base + "/files/" + t));
            return Text("1*<note><xml title=\"" + Esc(m["title"]) + "\" content=\"" + Esc(m["content"]) + "\" thumb=\"" + Esc(thumbs) + "\" url=\"" + Esc(m["url"]) + "\"/></note>");
        };
        a["feedback"] = r =>
        {
            if (r["content"].Trim() == "") return Text("-1");
            r.B.Db.Exec("INSERT INTO feedback(title, phone, content, name, time) VALUES($0,$1,$2,$3,$4)", r["title"], r["phone"], r["content"], r["name"], Now());
            return Text("1");
        };
    }

    static bool User(Req r, string name) => name != "" && r.B.Db.Row("SELECT name FROM accounts WHERE name=$0", name) != null;

    /// <summary>order2add: pro = "id*price*number*note*retail$..."; answers "1*orderNumber*payCode".</summary>
    static IResult OrderAdd(Req r)
    {
        if (!User(r, r["username"])) return Text("-1*账号不存在");
        if (r["pro"] == "") return Text("-1*没有产品");
        if (!decimal.TryParse(r["total"], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var total)) return Text("-1*金额错误");
        var post = r.Bin("post"); var paving = r.Bin("paving");
        long id = r.B.Db.Exec(@"INSERT INTO orders(username, time, total, paid, state, shipping, other, remaks, sname, saddress, stel, otype, pro, post, paving)
            VALUES($0,$1,$2,$2,'0',$3,$4,$5,$6,$7,$8,$9,$10,$11,$12)", r["username"], Now(), total.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), r["shipping"], r["other"], r["remaks"],
            r["sname"], r["saddress"], r["stel"], r["otype"], r["pro"], post == null ? null : r.B.Db.SaveFile("post.jpg", post),
            paving == null ? null : r.B.Db.SaveFile("paving.xml", paving));
        string number = DateTime.Now.ToString("yyyyMMdd") + id.ToString("00000");
        r.B.Db.Exec("UPDATE orders SET orderid=$1 WHERE id=$0", id, number);
        return Text("1*" + number + "*" + PayCode(number));
    }

    static string PayCode(string number) => "P" + number;

    static IResult OrderList(Req r)
    {
        string q = "%" + r["select"].Trim() + "%";
        var rows = r.B.Db.Rows(@"SELECT id, orderid, time, total, paid, state, shipping, remaks, post AS minthumb, post AS thumb, sname AS username, stel AS phone, saddress AS address
            FROM orders WHERE username=$0 AND ($1='' OR $1='all' OR state=$1) AND (orderid LIKE $2 OR sname LIKE $2 OR stel LIKE $2) ORDER BY id DESC",
            r["username"], r["state"], q);
        foreach (var o in rows)
            o["minthumb"] = o["thumb"] = o["thumb"] == null ? "" : r.Base + "/u/" + o["thumb"] + "/post.jpg";
        return Content.Xml("x", rows);
    }

    static IResult OrderInfo(Req r)
    {
        var o = r.B.Db.Row("SELECT * FROM orders WHERE id=$0", r["id"]);
        if (o == null) return Text("-1*订单不存在");
        var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><note PayUrl=\"" + Esc(r.Base + "/pay/" + PayCode(Convert.ToString(o["orderid"]))) + "\">");
        foreach (var item in Convert.ToString(o["pro"]).Split('$', StringSplitOptions.RemoveEmptyEntries))
        {
            var p = item.Split('*');
            string F(int i) => i < p.Length ? Esc(p[i]) : "";
            sb.Append("<pro proid=\"" + F(0) + "\" price=\"" + F(1) + "\" retailprice=\"" + F(4) + "\" number=\"" + F(2) + "\" remaks=\"" + F(3) + "\"/>");
        }
        sb.Append("<xml other=\"" + Esc(o["other"]) + "\" paving=\"" + (o["paving"] == null ? "" : Esc(r.Base + "/u/" + o["paving"] + "/paving.xml")) + "\" remaks=\"" + Esc(o["remaks"]) + "\"/>");
        return Results.Text(sb.Append("</note>").ToString(), "text/xml; charset=utf-8");
    }

    /// <summary>/pay/CODE: the pay page; no payment service here, so the order stays unpaid.</summary>
    public static IResult PayPage(Req r, string code)
    {
        var o = r.B.Db.Row("SELECT * FROM orders WHERE 'P' || orderid = $0", code);
        if (o == null) return Html("订单不存在");
        return Html("订单 " + Esc(o["orderid"]) + " 应付 " + Esc(o["total"]) + " 元：未支付（此处不接受付款）");
    }

    /// <summary>/addr/CODE: a phone posts name/tel/address/rem to it; the app polls it (username; type=pzb clears) and gets "" until an address came.</summary>
    public static IResult AddressPage(Req r, string code)
    {
        var a = r.B.Db.Row("SELECT * FROM addresses WHERE code=$0", code);
        if (a == null) return Results.NotFound("no such address code");
        if (r["address"] != "" || r["tel"] != "")
        {
            r.B.Db.Exec("UPDATE addresses SET name=$1, tel=$2, address=$3, rem=$4 WHERE code=$0", code, r["name"], r["tel"], r["address"], r["rem"]);
            return Html("地址已提交");
        }
        if (r["username"] != "")
        {
            if (r["type"] == "pzb")
            {
                r.B.Db.Exec("UPDATE addresses SET name=NULL, tel=NULL, address=NULL, rem=NULL WHERE code=$0", code);
                return Text("");
            }
            if (a["address"] == null) return Text("");
            return Text("<note><xml name=\"" + Esc(a["name"]) + "\" tel=\"" + Esc(a["tel"]) + "\" address=\"" + Esc(a["address"]) + "\" rem=\"" + Esc(a["rem"]) + "\"/></note>");
        }
        return Html("<form method='post'>姓名 <input name='name'> 电话 <input name='tel'> 地址 <input name='address'> 备注 <input name='rem'><button>提交</button></form>");
    }

    /// <summary>uploadvr / uploadoutvr: keeps the six (or five) faces of a panorama; "1*url" of its page.</summary>
    static IResult UploadVR(Req r, string[] faces)
    {
        if (!User(r, r["userid"])) return Text("-1*账号不存在");
        var ids = new List<string>();
        foreach (var f in faces)
        {
            var b = r.Bin(f);
            if (b == null) return Text("-1*缺少图片 " + f);
            ids.Add(f + ":" + r.B.Db.SaveFile(f + ".jpg", b));
        }
        long id = r.B.Db.Exec("INSERT INTO shares(username, kind, scene, content, files) VALUES($0,'vr',$1,$2,$3)", r["userid"], r["scenenumber"], r["paving"], string.Join("|", ids));
        return Text("1*" + r.Base + "/bluecfront/api/share?id=" + id);
    }

    static IResult SharePage(Req r)
    {
        var s = r.B.Db.Row("SELECT * FROM shares WHERE id=$0 AND kind IN ('vr', 'layout')", r["id"]);
        if (s == null) return Html("分享不存在");
        var sb = new StringBuilder("<h1>" + Esc(s["username"]) + " 的分享 " + Esc(s["scene"]) + "</h1><p>" + Esc(s["content"]) + "</p>");
        foreach (var f in Convert.ToString(s["files"]).Split('|', StringSplitOptions.RemoveEmptyEntries))
            if (f.Split(':') is var p && p.Length == 2 && long.TryParse(p[1], out var fid))
                sb.Append("<img alt='" + Esc(p[0]) + "' src='/u/" + fid + "/" + Esc(p[0]) + ".jpg'>");
        return Html(sb.ToString());
    }

    /// <summary>myhehuoren: the partners a user invited (accounts registered with the user's name as invite code) and their orders.</summary>
    static IResult Team(Req r)
    {
        string user = r["username"];
        if (!User(r, user)) return Text("-1*账号不存在");
        var members = r.B.Db.Rows("SELECT name FROM accounts WHERE invite=$0 ORDER BY name", user);
        var sb = new StringBuilder();
        int allCount = 0; decimal allPaid = 0;
        foreach (var m in members)
        {
            var o = r.B.Db.Row("SELECT COUNT(*) AS n, COALESCE(SUM(CASE WHEN state='2' THEN CAST(total AS REAL) END), 0) AS p FROM orders WHERE username=$0", m["name"]);
            allCount += Convert.ToInt32(o["n"]); allPaid += Convert.ToDecimal(o["p"]);
            sb.Append("<xml lv=\"1\" title=\"" + Esc(m["name"]) + "\" order_count=\"" + o["n"] + "\" order_paid=\"" + Convert.ToDecimal(o["p"]).ToString("0.00") + "\"/>");
        }
        string qr = r.Base + "/front/?a=applycode&invite=" + Uri.EscapeDataString(user);
        return Text("1*<note><mem qrcode=\"" + Esc(qr) + "\" member_count=\"" + members.Count + "\" order_count=\"" + allCount + "\" order_paid=\"" + allPaid.ToString("0.00") + "\"/>" + sb + "</note>");
    }

    /// <summary>The spoken part of 16-bit PCM audio: the silence (zero samples) recorded after it is left out.</summary>
    internal static byte[] Speech(byte[] pcm)
    {
        int n = (pcm ?? Array.Empty<byte>()).Length & ~1;
        while (n >= 2 && pcm[n - 1] == 0 && pcm[n - 2] == 0) n -= 2;
        return pcm == null ? null : pcm[..n];
    }

    /// <summary>A 16-bit PCM WAV as the app sends what the microphone hears of it: mixed to mono, resampled (nearest sample) to 16 kHz, at most 10 s.</summary>
    internal static byte[] Pcm(byte[] wav)
    {
        int chans = 1, rate = 16000, bits = 16, pos = 12;
        while (wav != null && pos + 8 <= wav.Length)
        {
            string id = Encoding.ASCII.GetString(wav, pos, 4);
            int size = BitConverter.ToInt32(wav, pos + 4), body = pos + 8;
            if (id == "fmt ")
            {
                chans = Math.Max(1, (int)BitConverter.ToInt16(wav, body + 2));
                rate = BitConverter.ToInt32(wav, body + 4);
                bits = BitConverter.ToInt16(wav, body + 14);
            }
            else if (id == "data" && bits == 16)
            {
                int frames = Math.Min(size, wav.Length - body) / (2 * chans), count = (int)Math.Min(160000, (long)frames * 16000 / Math.Max(1, rate));
                var pcm = new byte[count * 2];
                for (int i = 0; i < count; i++)
                {
                    int frame = (int)((long)i * rate / 16000);
                    float sum = 0;
                    for (int c = 0; c < chans; c++) sum += BitConverter.ToInt16(wav, body + (frame * chans + c) * 2) / 32768f;
                    BitConverter.TryWriteBytes(pcm.AsSpan(i * 2), (short)(sum / chans * 32767));
                }
                return pcm;
            }
            pos = body + size + (size & 1);
        }
        return null;
    }

    /// <summary>/recognize: speech stand-in; the audio's hash looked up in the phrases registered through /admin/phrase, else an empty result.</summary>
    public static IResult Recognize(Req r)
    {
        var p = r.B.Db.Row("SELECT text FROM phrases WHERE hash=$0", Hash(Speech(r.Body)));
        return Results.Json(new Dictionary<string, string>
        {
            ["request_id"] = Guid.NewGuid().ToString("N"), ["result"] = p == null ? "" : Convert.ToString(p["text"]),
            ["status"] = "200", ["error_code"] = "", ["error_message"] = ""
        });
    }
}
