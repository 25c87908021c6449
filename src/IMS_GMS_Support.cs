/*
 * Builds the XML fragments that tag a server request with device, platform and account details.
 * Each public writer takes the request document and a parent node, appends one new child element
 * and fills in its attributes, so elements come out in the order the writers are called. The
 * private getters map the build platform to the short codes used in the header. A Unity build gets
 * its own platform value and an empty market and app id. Shared state is only read here: the build
 * platform, the device info helper, Util._lastGameWWWCalledPHP and the hive device and user ids.
 */
using System.Xml;

public class IMS_GMS_Support
{
    private static string GetPlatform()
    {
        if (BuildConfig._platform == BuildConfig.Platform.Unity)
        {
            return "unity";
        }
        // Every platform other than Unity and Android falls through to "ios".
        return BuildConfig._platform == BuildConfig.Platform.Android ? "android" : "ios";
    }

    private static string GetMarket()
    {
        if (BuildConfig._platform == BuildConfig.Platform.Unity)
        {
            return string.Empty;
        }
        // This uses the same three-way split as GetPlatform: Android gives "GO" and every other
        // non-Unity platform gives "AP".
        return BuildConfig._platform == BuildConfig.Platform.Android ? "GO" : "AP";
    }

    private static string GetAPPID()
    {
        if (BuildConfig._platform == BuildConfig.Platform.Unity)
        {
            return string.Empty;
        }
        return BuildConfig._platform == BuildConfig.Platform.Android ? "com.example.game.android.google.global.normal" : "com.example.game.ios.apple.global.normal";
    }

    public static void WriteCommonHeader(XmlDocument inputDoc, XmlNode resNode)
        {
            XmlElement infoNode = resNode.AppendChild(inputDoc.CreateElement("info")) as XmlElement;
            infoNode.SetAttribute("platform", GetPlatform());
            infoNode.SetAttribute("country", HtSystemInfo.getCountry());
            infoNode.SetAttribute("market", GetMarket());

            infoNode.SetAttribute("prev_request", Util._lastGameWWWCalledPHP);
            // The level is sent as "0" when no user data is loaded yet or the stored level is not
            // positive. For example, null user data gives "0" and level 12 gives "12".
            infoNode.SetAttribute("user_level", GameData._userData != null && GameData._userData._level > 0 ? GameData._userData._level.ToString() : "0");
        }

        public static void WriteIMSLoginInfo(XmlDocument inputDoc, XmlNode resNode)
        {
            XmlElement imsNode = resNode.AppendChild(inputDoc.CreateElement("ims_login_info")) as XmlElement;
            imsNode.SetAttribute("did", Pj1._htHiveData._did);
            imsNode.SetAttribute("device_name", HtSystemInfo.getDeviceModel());
        }

        public static void WriteIMSRegisterInfo(XmlDocument inputDoc, XmlNode resNode)
        {
            // This writes the same did and device_name pair as the login element; only the element
            // name differs.
            XmlElement imsNode = resNode.AppendChild(inputDoc.CreateElement("ims_register_info")) as XmlElement;
            imsNode.SetAttribute("did", Pj1._htHiveData._did);
            imsNode.SetAttribute("device_name", HtSystemInfo.getDeviceModel());
        }

        public static void WriteIMSInviteInfo(XmlDocument inputDoc, XmlNode resNode, GameData.ExternalFriendInvitePlatform platform, string id)
        {
            XmlElement imsNode = resNode.AppendChild(inputDoc.CreateElement("ims_invite_info")) as XmlElement;
            // Facebook invites send media_id "4"; every other invite platform sends "1".
            imsNode.SetAttribute("media_id", platform == GameData.ExternalFriendInvitePlatform.facebook ? "4" : "1");
            imsNode.SetAttribute("media_guest_id", id);
        }

        public static void WriteIMSPurchaseInfo(XmlDocument inputDoc, XmlNode resNode, string productName)
        {
            XmlElement imsNode = resNode.AppendChild(inputDoc.CreateElement("ims_purchase_info")) as XmlElement;
            // A null uid is written as an empty attribute. The quantity below is always "1", so
            // each record describes one product.
            imsNode.SetAttribute("uid", Pj1._htHiveData._uid != null ? Pj1._htHiveData._uid : string.Empty);
            imsNode.SetAttribute("did", Pj1._htHiveData._did);
            imsNode.SetAttribute("device_name", HtSystemInfo.getDeviceModel());
            imsNode.SetAttribute("os_version", HtSystemInfo.getOsVersion());
            imsNode.SetAttribute("version", HtSystemInfo.getAppVersion());
            imsNode.SetAttribute("product_name", productName);
            imsNode.SetAttribute("quantity", "1");
        }
    }
