/*
 * Looks up a link by name in AppConfig's list: the first entry with that name wins, and null comes
 * back when none matches.
 */
namespace UnityApp.Foundation
{
    public enum LinkName
    {
        ShortRateAppLink,
        CyravanFBPageLink
    }

    [System.Serializable]
    public class Links
    {
        public LinkName name;
        public string link;
    }

    public static class LinkManager
    {
        public static string GetLink(LinkName name)
        {
            foreach (Links links in AppConfig.GetLinks())
            {
                if (links.name == name)
                {
                    return links.link;
                }
            }
            return null;
        }
    }
}
