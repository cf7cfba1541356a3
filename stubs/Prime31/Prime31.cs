// Stand-in for Prime31's Windows Phone ad and store plug-ins (WinPhoneAdProxy, WinPhoneStore),
// written for this project from the game's calls. It is not the plug-ins' code. An ad banner is
// "shown" from createAdControl until removeAd, for the player's printout; the store always
// answers unpaid unless a test sets Store.TestAnswersPaid.
using System;
using UnityEngine;

namespace Prime31.WinPhoneAdProxy
{
    public enum WinPhoneAdHorizontalAlignment
    {
        Center
    }

    public enum WinPhoneAdVerticalAlignment
    {
        Bottom
    }

    public class WinPhoneAdConfig
    {
        public string adUnitId;
        public string applicationId;
        public WinPhoneAdHorizontalAlignment horizontalAlignment;
        public WinPhoneAdVerticalAlignment verticalAlignment;
        public double width;
        public double height;
        public RectOffset margins;
    }

    public static class WinPhoneAd
    {
        // Nothing here engages, fails or refreshes a banner, so only adLoadedEvent is raised.
#pragma warning disable CS0067
        public static event Action<string, bool> adIsEngagedChangedEvent;
        public static event Action<string, Exception, string> adErrorOccurredEvent;
        public static event Action<string> adRefreshedEvent;
#pragma warning restore CS0067
        public static event Action<string> adLoadedEvent;

        /// <summary>The banner shown, or null when none is.</summary>
        public static WinPhoneAdConfig CurrentAd { get; private set; }

        /// <summary>Shows a banner (replacing any other) and reports it loaded.</summary>
        public static void createAdControl(WinPhoneAdConfig config)
        {
            CurrentAd = config;
            Action<string> loaded = adLoadedEvent;
            if (loaded != null)
                loaded(config == null ? null : config.adUnitId);
        }

        public static void removeAd()
        {
            CurrentAd = null;
        }
    }
}

namespace Prime31.WinPhoneStore
{
    public static class Store
    {
        /// <summary>Set by a test's own call: the store then answers with a receipt.</summary>
        public static bool TestAnswersPaid;

        /// <summary>Answers at once: a receipt when TestAnswersPaid, else no receipt and an error.</summary>
        public static void requestProductPurchase(string productId, Action<string, string> completionHandler)
        {
            if (completionHandler == null)
                return;
            if (TestAnswersPaid)
                completionHandler("receipt:" + productId, null);
            else
                completionHandler(null, "purchase not completed: " + productId);
        }
    }
}
