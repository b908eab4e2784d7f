/*
 * Holds one routing rule: a pattern, whether it is a regular expression or a wildcard, the browser
 * to use and a comment; Check tests a URL against it.
 */
using System;
using System.Text.RegularExpressions;

namespace LanmeVo.BrowserSwitcher.DataEngine {
  public class UrlRule {
    private string FExpression;
    private bool FIsRegExp;
    private Browser FBrowser;
    private string FComment;

    public string Expression {
      get { return FExpression; }
      set { FExpression = value; }
    }

    public bool IsRegExp {
      get { return FIsRegExp; }
      set { FIsRegExp = value; }
    }

    public Browser Browser {
      get { return FBrowser; }
      set { FBrowser = value; }
    }

    public string Comment {
      get { return FComment; }
      set { FComment = value; }
    }

    public bool Check(string aURL) {
      string lExpr = this.FExpression;

      if (!this.FIsRegExp) {
        // Wildcard form: only * and ? are translated, other characters match themselves; anchored
        // to the whole URL.
        lExpr = "^" + Regex.Escape(lExpr).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
      }

      return Regex.IsMatch(aURL, lExpr);
    }
  }
}
