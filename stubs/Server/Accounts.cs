// Part of the server stand-in for the app's backend: accounts, captcha, SMS codes, sign-in, face and device binding.
using Microsoft.AspNetCore.Http;
using static ServerApp;

internal static class Accounts
{
    public static void Register(Dictionary<string, Func<Req, IResult>> a)
    {
        a["verify"] = Verify;
        a["sendsms"] = SendSms;
        a["m_reg"] = Reg;
        a["nlogin"] = r => Login(r, Find(r, r["name"]), r["password"]);
        a["nloginIC"] = LoginIC;
        a["modify"] = Modify;
        a["modifypassword"] = ModifyPassword;
        a["modifytel"] = ModifyTel;
        a["LoginDeviceId"] = DeviceId;
        a["getIcNum"] = IcNum;
        a["AipFaceAdd"] = FaceAdd;
        a["AipFaceSeaImg"] = FaceSearch;
        a["AipFaceUinfo"] = FaceInfo;
        a["uPcYaoCodeT"] = YaoCode;
    }

    static Dictionary<string, object> Find(Req r, string name) =>
        string.IsNullOrEmpty(name) ? null : r.B.Db.Row("SELECT * FROM accounts WHERE name=$0", name.ToLower());

    static string S(Dictionary<string, object> row, string key) => Convert.ToString(row[key]) ?? "";

    static string Phone(string country, string tel) => (country ?? "").Trim() + " " + (tel ?? "").Trim();

    /// <summary>verify: draws a captcha for the account (name) or the phone (coutrycode + tel) and remembers its code.</summary>
    static IResult Verify(Req r)
    {
        string target;
        if (r["name"] != "")
        {
            var acc = Find(r, r["name"]);
            if (acc == null) return Text("-1*账号不存在");
            target = "name:" + S(acc, "name");
        }
        else if (r["tel"] != "") target = "tel:" + Phone(r["coutrycode"], r["tel"]);
        else return Text("-1*请输入手机号");
        string code = Random.Shared.Next(0, 10000).ToString("0000");
        r.B.Db.Exec("INSERT INTO codes(kind, target, code) VALUES('captcha', $0, $1)", target, code);
        Console.WriteLine("Picture code for " + target + ": " + code);
        return Results.Bytes(Png.Captcha(code), "image/png");
    }

    /// <summary>sendsms: checks the captcha, then "sends" (logs) an SMS code and answers its id.</summary>
    static IResult SendSms(Req r)
    {
        string target, phone;
        if (r["name"] != "")
        {
            var acc = Find(r, r["name"]);
            if (acc == null) return Text("-1*账号不存在");
            target = "name:" + S(acc, "name");
            phone = Phone(S(acc, "country"), S(acc, "tel"));
        }
        else
        {
            phone = Phone(r["coutrycode"], r["tel"]);
            target = "tel:" + phone;
        }
        var cap = r.B.Db.Row("SELECT * FROM codes WHERE kind='captcha' AND target=$0 AND used=0 ORDER BY id DESC LIMIT 1", target);
        if (cap == null || S(cap, "code") != r["verify"].Trim()) return Text("-1*图形验证码错误");
        r.B.Db.Exec("UPDATE codes SET used=1 WHERE id=$0", cap["id"]);
        string code = Random.Shared.Next(0, 1000000).ToString("000000");
        long id = r.B.Db.Exec("INSERT INTO codes(kind, target, code) VALUES('sms', $0, $1)", phone, code);
        Console.WriteLine("SMS to " + phone + ": " + code);
        return Text("1*" + id);
    }

    /// <summary>True when the SMS code with this id was sent to this phone and matches; it is then used up.</summary>
    static bool SmsOk(Req r, string phone)
    {
        var row = r.B.Db.Row("SELECT * FROM codes WHERE kind='sms' AND id=$0 AND used=0", r["VerificationId"]);
        if (row == null || S(row, "target") != phone || S(row, "code") != r["VerificationCode"].Trim()) return false;
        r.B.Db.Exec("UPDATE codes SET used=1 WHERE id=$0", row["id"]);
        return true;
    }

    static IResult Reg(Req r)
    {
        string name = r["name"].Trim().ToLower();
        if (name == "" || r["password"] == "") return Text("-1*请输入账号和密码");
        if (Find(r, name) != null) return Text("-1*账号已存在");
        string phone = Phone(r["coutrycode"], r["tel"]);
        if (r.B.Db.Row("SELECT name FROM accounts WHERE country=$0 AND tel=$1", r["coutrycode"].Trim(), r["tel"].Trim()) != null)
            return Text("-1*手机号已被注册");
        if (!SmsOk(r, phone)) return Text("-1*手机验证码错误");
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        // unpaid: expiry = registration date
        r.B.Db.Exec(@"INSERT INTO accounts(name, password, nickname, sex, country, tel, role, identity, identity_alias, brand, invite, regdate, expiry)
            VALUES($0,$1,$2,$3,$4,$5,$6,$7,$8,'',$9,$10,$10)", name, Md5(r["password"]), r["nickname"], r["xingbie"], r["coutrycode"].Trim(),
            r["tel"].Trim(), r["type"] == "" ? "1" : r["type"], r["contentAuth"], r["contentAuth_alias"], r["InviteCode"], today);
        return Text("1*注册成功");
    }

    static IResult LoginIC(Req r)
    {
        foreach (var acc in r.B.Db.Rows("SELECT * FROM accounts WHERE icid IS NOT NULL"))
            if (Md5(S(acc, "icid")) == r["icid"].ToLower())
                return Login(r, acc, null);
        return Text("-1*IC卡未绑定账号");
    }

    /// <summary>The sign-in reply: 1*brand*nickname*tel*sex*brandname*expiry*permissions*role*version*deviceid*size*name*face*recommender*identity*identityname.</summary>
    /// <remarks>version: the brand list's, plus the user's own products' (role 5 keeps no own products, as the app's resource check expects).</remarks>
    static IResult Login(Req r, Dictionary<string, object> acc, string md5Password)
    {
        if (acc == null) return Text("-1*账号不存在");
        if (md5Password != null && S(acc, "password") != md5Password.ToLower()) return Text("-1*密码错误");
        string brand = S(acc, "brand");
        if (brand == "") brand = r.B.Data.HasBrand(r["brandid"]) ? r["brandid"] : r.B.Data.FirstBrand;
        string token = Md5(S(acc, "name") + r["advid"] + DateTime.Now.Ticks);
        r.B.Db.Exec("UPDATE accounts SET brand=$1, token=$2 WHERE name=$0", acc["name"], brand, token);
        string expiry = S(acc, "expiry");
        string name = S(acc, "name");
        return Text(string.Join("*", "1", brand, S(acc, "nickname"), S(acc, "tel"), S(acc, "sex"), r.B.Data.BrandName(brand), expiry,
            r.B.Data.Permissions(brand), S(acc, "role"), r.B.Data.ListVersion(brand) + (S(acc, "role") == "5" ? "" : Content.UserVersion(r, name)), token, r.B.Data.SizeText(brand), name,
            acc["face"] == null ? "0" : "1", S(acc, "invite"), S(acc, "identity"), S(acc, "identity_alias")));
    }

    static IResult Modify(Req r)
    {
        var acc = Find(r, r["name"]);
        if (acc == null) return Text("-1*账号不存在");
        if (r.F.ContainsKey("oldpassword") || r.F.ContainsKey("newpassword"))
        {
            if (S(acc, "password") != Md5(r["oldpassword"])) return Text("-1*原密码错误");
            if (r["newpassword"] == "") return Text("-1*请输入新密码");
            r.B.Db.Exec("UPDATE accounts SET password=$1 WHERE name=$0", acc["name"], Md5(r["newpassword"]));
            return Text("1*密码修改成功");
        }
        if (r.F.ContainsKey("nickname")) r.B.Db.Exec("UPDATE accounts SET nickname=$1 WHERE name=$0", acc["name"], r["nickname"]);
        if (r.F.ContainsKey("xingbie")) r.B.Db.Exec("UPDATE accounts SET sex=$1 WHERE name=$0", acc["name"], r["xingbie"]);
        return Text("1*修改成功");
    }

    static IResult ModifyPassword(Req r)
    {
        var acc = Find(r, r["name"]);
        if (acc == null) return Text("-1*账号不存在");
        if (!SmsOk(r, Phone(S(acc, "country"), S(acc, "tel")))) return Text("-1*手机验证码错误");
        if (r["newpassword"] == "") return Text("-1*请输入新密码");
        r.B.Db.Exec("UPDATE accounts SET password=$1 WHERE name=$0", acc["name"], Md5(r["newpassword"]));
        return Text("1*密码修改成功");
    }

    static IResult ModifyTel(Req r)
    {
        var acc = Find(r, r["name"]);
        if (acc == null) return Text("-1*账号不存在");
        if (!SmsOk(r, Phone(r["coutrycode"], r["tel"]))) return Text("-1*手机验证码错误");
        r.B.Db.Exec("UPDATE accounts SET country=$1, tel=$2 WHERE name=$0", acc["name"], r["coutrycode"].Trim(), r["tel"].Trim());
        return Text("1*手机号修改成功");
    }

    /// <summary>LoginDeviceId: the account's current sign-in id (another sign-in changes it); for a kiosk heartbeat, the device's record.</summary>
    static IResult DeviceId(Req r)
    {
        if (r["username"] == "")
        {
            r.B.Db.Count("heartbeat", r["groupid"] + "/" + r["hardwareid"], 1);
            return Text("1");
        }
        var acc = Find(r, r["username"]);
        return Text(acc == null ? "-1*账号不存在" : S(acc, "token"));
    }

    /// <summary>getIcNum: the card number to write for the account (made once).</summary>
    static IResult IcNum(Req r)
    {
        var acc = Find(r, r["userid"]);
        if (acc == null) return Text("-1*账号不存在");
        string ic = S(acc, "icid");
        if (ic == "")
        {
            r.B.Db.Exec("UPDATE accounts SET icid=$1 WHERE name=$0 AND IFNULL(icid, '')=''", acc["name"], Md5(S(acc, "name") + Guid.NewGuid()).Substring(0, 16));
            ic = S(Find(r, r["userid"]), "icid");      // a request at the same time may have made it first
        }
        return Text("1*" + ic);
    }

    static byte[] B64(string s)
    {
        try { return Convert.FromBase64String(s.Replace(' ', '+')); } catch { return null; }
    }

    static IResult FaceAdd(Req r)
    {
        var acc = Find(r, r["username"]);
        if (acc == null) return Text("-1*账号不存在");
        var img = B64(r["file"]);
        if (img == null || img.Length == 0) return Text("-1*没有图片");
        r.B.Db.Exec("UPDATE accounts SET face=$1 WHERE name=$0", acc["name"], img);
        return Text("1");
    }

    static IResult FaceInfo(Req r)
    {
        var acc = Find(r, r["username"]);
        if (acc == null) return Text("-1*账号不存在");
        if (acc["face"] == null) return Text("-1*尚未录入人脸信息");
        return Text("1*" + Convert.ToBase64String((byte[])acc["face"]));
    }

    /// <summary>AipFaceSeaImg: face sign-in; the posted picture must look like the enrolled one (average colours on a 4x4 grid, or equal bytes).</summary>
    static IResult FaceSearch(Req r)
    {
        var img = B64(r["file"]);
        if (img == null || img.Length == 0) return Text("-1");
        foreach (var acc in r.B.Db.Rows("SELECT * FROM accounts WHERE face IS NOT NULL"))
            if (SameFace((byte[])acc["face"], img) && (r["tel"] == "" || S(acc, "tel") == r["tel"].Trim()))
                return Login(r, acc, null);
        return Text("2*未找到匹配的人脸信息");
    }

    static bool SameFace(byte[] enrolled, byte[] posted)
    {
        byte[] a = ImageHash.Of(enrolled), b = ImageHash.Of(posted);
        return a != null && b != null ? ImageHash.Distance(a, b) <= 8 : Hash(enrolled) == Hash(posted);
    }

    /// <summary>uPcYaoCodeT: "-2" while the device (uuid) is not bound yet, "1*user" once a phone bound it on the yaocode page.</summary>
    static IResult YaoCode(Req r)
    {
        var d = r.B.Db.Row("SELECT * FROM devices WHERE uuid=$0", r["uuid"]);
        if (d == null || d["username"] == null) return Text("-2*等待绑定");
        return Text("1*" + d["username"]);
    }

    /// <summary>/app/index.php/yaocode/?uuid=..&brandid=..: the page a phone opens from the QR code; posting username and password binds the device.</summary>
    public static IResult BindPage(Req r)
    {
        string uuid = r["uuid"];
        if (uuid == "") return Html("缺少设备号");
        if (r["username"] != "")
        {
            var acc = Find(r, r["username"]);
            if (acc == null || S(acc, "password") != Md5(r["password"])) return Html("账号或密码错误");
            r.B.Db.Exec("INSERT OR REPLACE INTO devices(uuid, brand, username) VALUES($0,$1,$2)", uuid, r["brandid"], acc["name"]);
            return Html("设备已绑定到 " + Esc(acc["name"]));
        }
        return Html("<form method='post'>账号 <input name='username'> 密码 <input name='password' type='password'><button>绑定设备 " + Esc(uuid) + "</button></form>");
    }
}
