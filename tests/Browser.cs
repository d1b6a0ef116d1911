using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;

// A browser's session on the running page: it keeps the cookie and posts back the page's hidden fields.
public class Browser
{
    public const string Url = "http://127.0.0.1:8080/Preferences/settingKDSSpecial.aspx";
    private readonly HttpClient client = new HttpClient();
    public string Html = "";

    public Browser Get(string query = "")
    {
        Html = client.GetStringAsync(Url + query).Result;
        return this;
    }

    public Browser Post(Dictionary<string, string> fields)
    {
        Dictionary<string, string> form = Regex.Matches(Html, "<input type=\"hidden\" name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"")
            .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
        foreach (KeyValuePair<string, string> field in fields)
        {
            form[field.Key] = field.Value;
        }
        Html = client.PostAsync(Url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        return this;
    }

    // The values of a check box list's items, with "+" before the checked ones.
    public string[] Items(string list)
    {
        return Regex.Matches(Html, "<input id=\"" + list + "_\\d+\"[^>]*>")
            .Select(m => (m.Value.Contains("checked") ? "+" : "") + Regex.Match(m.Value, "value=\"(-?\\d+)\"").Groups[1].Value).ToArray();
    }

    // Each select of that name, as its option values with "+" before the selected one.
    public string[][] Selects(string name)
    {
        return Regex.Matches(Html, "<select name=[\"']" + Regex.Escape(name) + "[\"'].*?</select>", RegexOptions.Singleline)
            .Select(s => Regex.Matches(s.Value, "<option (selected=\"selected\" )?value=['\"](-?\\d+)['\"] ?(selected)?")
                .Select(m => (m.Groups[1].Success || m.Groups[3].Success ? "+" : "") + m.Groups[2].Value).ToArray()).ToArray();
    }

    public string[] Rows()
    {
        return Regex.Matches(Html, "name='hdRowID' value='(\\d+_\\d+)'").Select(m => m.Groups[1].Value).ToArray();
    }

    public string Alert()
    {
        return Regex.Match(Html, "alert\\('[^']*'\\);(window.location.href='[^']*')?").Value;
    }

    public string Error()
    {
        return Regex.Match(Html, "<span id=\"lbError\"[^>]*>([^<]*)").Groups[1].Value;
    }
}
