/*
 * Resolves localized text from a dictionary keyed by language code. GetText looks up
 * GlobalController.SelectedLangCode on every call, first in upper case and then in lower case,
 * then falls back to "EN", and finally returns String.Empty. Found values are returned through
 * ToString. Parse only wraps the given dictionary.
 */
using System;
using System.Collections.Generic;


public class MultiLangFromCode
{
    public class LangData
    {
        IDictionary<string, object> RawData;
        public LangData(IDictionary<string, object> t_RawData)
        {
            this.RawData=t_RawData;
        }

        public string GetText()
        {
            if (RawData.ContainsKey(GlobalController.SelectedLangCode.ToUpper()))
            {
                return RawData[GlobalController.SelectedLangCode.ToUpper()].ToString();
            }
            
            if (RawData.ContainsKey(GlobalController.SelectedLangCode.ToLower()))
            {
                return RawData[GlobalController.SelectedLangCode.ToLower()].ToString();
            }

            if (RawData.ContainsKey("EN"))
            {
                return RawData["EN"].ToString();
            }

            return String.Empty;
        }
    }

    public static LangData Parse(IDictionary<string,object> t_RawData)
    {
        return new LangData(t_RawData);
    }
}
