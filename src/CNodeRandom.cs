/*
 * Picks a random number and stores it in $random, either from a range ("random range a b") or from
 * a list ("random in v1 v2 ..."). parse checks that every argument is a constant or variable and
 * counts the list values into m_count. run uses m_count to tell the two forms apart, with zero
 * meaning the range form.
 */
using System;

public class CNodeRandom : CNode {

    /// <summary>
    /// Number of listed values for the "in" form; stays 0 for the "range" form.
    /// </summary>
    private int m_count;

    private CNodeRandom(Global global, String[] param)
        : base(global, param)
    {
        m_count = 0;
    }
    public CNodeRandom(Global global)
        : base(global, null)
    {
        m_count = 0;
    }

    public override CNode parse(string[] param)
    {
        CNodeRandom node;
        bool range;
        if ((param.Length == 4) && (param[1] == "range"))
        {
            node = new CNodeRandom(m_global, param);
            range = true;
        }
        else if ((param.Length >= 4) && (param[1] == "in"))
        {
            node = new CNodeRandom(m_global, param);
            range = false;
        }
        else
        {
            return null;
        }

        // Arguments start after the command and keyword, at index 2.
        int m = 2;
        if (m < param.Length)
        {
            do
            {
                Param.TYPE type = node[m].type;

                if ((type != Param.TYPE.CSTE) && (type != Param.TYPE.VAR))
                {
                    return null;
                }
                else
                {
                    if (range == false)
                    {
                        node.m_count = node.m_count + 1;
                    }
                }
                m = m + 1;
            }
            while (m < param.Length);
        }

        return node;
    }

    public override void run()
    {
        int i;
        int p;
        int q;
        int r;

        int c = m_count;

        String params_ = "";
        // Range form: parameter 2 is the lower bound and parameter 3 the upper. A lower bound
        // above the upper is logged and nothing is stored.
        if (c == 0)
        {
            q = this[2].value(m_global.Dict);
            p = this[3].value(m_global.Dict);
            if (q > p)
            {
                output("NODE Random [" + q + " .. " + p + "]: invalid range");
                return;
            }
            r = m_global.Rand.Next(q, p);
            params_ = (string)(q + " .. ") + p;
        }
        else
        {
            // List form: the index from Rand.Next(0, c) is shifted by 2 to skip the command and
            // keyword. With "random in 4 7 9", index 1 selects 7.
            int j = m_global.Rand.Next(0, c);
            r = this[j + 2].value(m_global.Dict);

            // Every listed value is evaluated again only to build the log text.
            i = 2;
            if (i < m_params.Length)
            {
                do
                {
                    String sep_ = " ";
                    int par_ = this[i].value(m_global.Dict);
                    params_ += (par_ + sep_);
                    i = i + 1;
                }
                while (i < m_params.Length);
            }
        }

        String inter_ = "]: ";
        String node = "NODE Random [" + params_ + inter_;
        output(node + r);

        m_global.Dict["$random"] = r;
    }
}
