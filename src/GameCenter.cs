/*
 * Turns gameplay messages into platform achievements and leaderboard scores through Unity's Social
 * API. Start signs in the local user and subscribes handlers to Messenger. After a successful
 * sign-in, completed achievements are loaded into a static cache that ReportAchievement checks so
 * it does not report them again. The blop-change handler feeds two event counters on every
 * message. It checks rate, time and vault achievements at most once per five seconds, then reports
 * lifetime-blop progress and submits the lifetime total divided by 1000 as a score. All state is
 * static, so every instance of the component shares it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

public class GameCenter : MonoBehaviour
{
    public static ILocalUser user;

    /// <summary>
    /// Ids the platform reported as completed. Only ProcessLoadedAchievements fills this list, so
    /// achievements reported during this session are not added to it.
    /// </summary>
    static List<string> registeredAchievements = new List<string>();
    static long highestBlopAchievement = 0;
    static int highestLevelAchievement = 0;
    static int highestPrestigeAchievement = 0;
    static int highestBlipUpgradeAchievement = 0;
    /// <summary>
    /// Last leaderboard value sent. A new score goes out only when it is higher than this, so
    /// within a session submitted blop scores only rise.
    /// </summary>
    static long lastSubmittedScore = 0;

    static float lastScoreSubmitTime = 0f;
    /// <summary>
    /// Time.time of the last full achievement check in OnBlopsChanged, which limits those checks to
    /// one every five seconds.
    /// </summary>
    static float lastTotalBlopAchievementCheck = 0f;
    /// <summary>
    /// Start of the current active stretch for the hour-long 'dedicated' achievement. Start and
    /// every focus change reset it.
    /// </summary>
    static float startedActiveTime = 0f;
    /// <summary>
    /// Time the vault became full. Together with vaultFull it times the ten-minute 'hoarder'
    /// achievement.
    /// </summary>
    static float vaultFullTime = 0f;

    static bool vaultFull = false;

    /// <summary>
    /// blopCounter receives positive blop changes and purchaseCounter the size of negative ones.
    /// Their LastMinute values are compared with the rate thresholds.
    /// </summary>
    static EventCounter blopCounter = new EventCounter ();
    static EventCounter purchaseCounter = new EventCounter ();

    void Start ()
    {
        // Authenticate and register a ProcessAuthentication callback
        // This call needs to be made before we can proceed to other calls in the Social API
        Social.localUser.Authenticate (ProcessAuthentication);

        // The storage and auto-blip handlers below read SaveManager.saveData instead of the
        // message payload.
        SollaVik.Messenger.AddListener<Obvaria.BlipBlop.Data.NNumBlopsChanged> (OnBlopsChanged);
        SollaVik.Messenger.AddListener<Obvaria.BlipBlop.Data.NLevelChanged> (OnLevelChanged);
        SollaVik.Messenger.AddListener<Obvaria.BlipBlop.Data.NBlipMultiplierChanged> (OnBlipUpgrade);
        SollaVik.Messenger.AddListener<Obvaria.BlipBlop.Data.NPrestigeRankChanged> (OnPrestige);

        SollaVik.Messenger.AddListener<Obvaria.BlipBlop.Data.NStorageStorageVaultContentChanged> (OnStorageContentChanged);
        SollaVik.Messenger.AddListener<Obvaria.BlipBlop.Data.NStorageStorageVaultSizeChanged> (OnStorageSizeChanged);
        SollaVik.Messenger.AddListener<Obvaria.BlipBlop.Data.NAutoBlipSpeedChanged> (OnAutoBlipSpeedChange);

        blopCounter.Start ();
        purchaseCounter.Start ();

        startedActiveTime = Time.time;
    }

    void OnStorageSizeChanged (Obvaria.BlipBlop.Data.NStorageStorageVaultSizeChanged msg)
    {
        // At index 10 both 'autoblip' and 'blipvault_10' are reported from one message.
        // ReportAchievement skips either one if it is already cached.
        if (Obvaria.BlipBlop.Managers.SaveManager.saveData.storageVaultSizeIndex >= 1) {
            ReportAchievement ("autoblip", 100);
        }

        if (Obvaria.BlipBlop.Managers.SaveManager.saveData.storageVaultSizeIndex >= 10) {
            ReportAchievement ("blipvault_10", 100);
        }
    }

    void OnAutoBlipSpeedChange (Obvaria.BlipBlop.Data.NAutoBlipSpeedChanged msg)
    {
        if (Obvaria.BlipBlop.Managers.SaveManager.saveData.autoBlipClicksPerSecondIndex >= 10) {
            ReportAchievement ("autoblip_speed_10", 100);
        }
    }

    void OnStorageContentChanged (Obvaria.BlipBlop.Data.NStorageStorageVaultContentChanged msg)
    {
        CheckVaultFull ();
    }

    void CheckVaultFull ()
    {
        long numBlops, vaultSize;
        // Passing each saved value through ToString and long.TryParse gives a long whatever its
        // stored type. If either parse fails, the full/not-full state stays as it was.
        bool parsed = long.TryParse (Obvaria.BlipBlop.Managers.SaveManager.saveData.storageVaultNumBlops.ToString (), out numBlops); 
        if (!parsed) {
            return;
        }

        parsed = long.TryParse (Obvaria.BlipBlop.Managers.SaveManager.saveData.storageVaultSize.ToString (), out vaultSize); 
        if (!parsed) {
            return;
        }

        // vaultFullTime is set only when the vault first becomes full. For example, full at 100 s
        // and still full at 700 s meets the 600 s hoarder threshold.
        if (numBlops >= vaultSize) {
            if (!vaultFull) {
                vaultFullTime = Time.time;
                vaultFull = true;
            }
        } else {
            vaultFull = false;
            vaultFullTime = 0f;
        }
    }

    static void ProcessAuthentication (bool success)
    {
        // Only a successful sign-in dispatches NGameCenterAuthChange. A failure clears user and
        // sends no message.
        if (success) {
            Debug.Log ("Authenticated, checking achievements");

            SollaVik.Messenger.Dispatch (new NGameCenterAuthChange () { authenticated = true });

            // Request loaded achievements, and register a callback for processing them
            user = Social.localUser;
            Social.LoadAchievements (ProcessLoadedAchievements);
        } else {
            Debug.Log ("Failed to authenticate");
            user = null;
        }
    }

    static void ProcessLoadedAchievements (IAchievement[] achievements)
    {
        for (int i = 0; i < achievements.Length; ++i) {
            // Only completed achievements are cached, and the Contains check keeps ids unique if
            // achievements load more than once.
            if (achievements [i].completed && !registeredAchievements.Contains (achievements [i].id)) {
                registeredAchievements.Add (achievements [i].id);
            }
        }
    }

    static public bool HasAchievement (string id)
    {
        if (registeredAchievements == null || registeredAchievements.Count == 0) {
            return false;
        }

        if (registeredAchievements.Contains (id)) {
            return true;
        }

        return false;
    }

    static double Progress (long current, long target)
    {
        // Gives a percentage clamped to 0..100. Current 250 against target 1000 gives 0.25,
        // reported as 25; reaching or passing the target gives 100.
        float value = (float)current / (float)target;
        return Mathf.Clamp01 (value) * 100;
    }

    /// <summary>
    /// The count comes in as a long, so a lifetime total past the int limit still reaches the
    /// 1b..1t targets.
    /// </summary>
    static public void ReportBlopAchievement (long blop)
    {
        if (Social.localUser == null || !Social.localUser.authenticated) {
            return;
        }

        // Every tier is reported with its own progress on each call. For example, 5,000 blops give
        // 100 for blop_1 through blop_1k, 50 for blop_10k and 5 for blop_100k.
        ReportAchievement ("blop_1", Progress (blop, 1));
        ReportAchievement ("blop_100", Progress (blop, 100));
        ReportAchievement ("blop_1k", Progress (blop, 1000));
        ReportAchievement ("blop_10k", Progress (blop, 10000));
        ReportAchievement ("blop_100k", Progress (blop, 100000));
        ReportAchievement ("blop_1m", Progress (blop, 1000000));
        ReportAchievement ("blop_1b", Progress (blop, 1000000000));
        ReportAchievement ("blop_1t", Progress (blop, 1000000000000));

        highestBlopAchievement = blop;
    }

    static public void ReportLevelAchievement (int level)
    {
        if (Social.localUser == null || !Social.localUser.authenticated) {
            return;
        }

        ReportAchievement ("level_2", Progress (level, 2));
        ReportAchievement ("level_10", Progress (level, 10));
        ReportAchievement ("level_25", Progress (level, 25));
        ReportAchievement ("level_50", Progress (level, 50));
        ReportAchievement ("level_75", Progress (level, 75));

        highestLevelAchievement = level;
    }

    static public void ReportPrestigeAchievement (int prestige)
    {
        if (Social.localUser == null || !Social.localUser.authenticated) {
            return;
        }

        // Prestige tiers are reported only once they are reached, at the default progress of 100,
        // never as partial progress.
        if (Progress (prestige, 1) >= 100) {
            ReportAchievement ("prestige_1");
        }
        if (Progress (prestige, 5) >= 100) {
            ReportAchievement ("prestige_5");
        }
        if (Progress (prestige, 10) >= 100) {
            ReportAchievement ("prestige_10");
        }

        highestPrestigeAchievement = prestige;
    }

    static public void ReportBlipUpgradeAchievement (int blipx)
    {
        if (Social.localUser == null || !Social.localUser.authenticated) {
            return;
        }

        // A multiplier of 10 unlocks blip_x2 and blip_x10 but not blip_x11.
        if (Progress (blipx, 2) >= 100) {
            ReportAchievement ("blip_x2", 100);
        }
        if (Progress (blipx, 10) >= 100) {
            ReportAchievement ("blip_x10", 100);
        }
        if (Progress (blipx, 11) >= 100) {
            ReportAchievement ("blip_x11", 100);
        }
        if (Progress (blipx, 12) >= 100) {
            ReportAchievement ("blip_x12", 100);
        }

        highestBlipUpgradeAchievement = blipx;
    }

    /// <summary>
    /// Unity calls this both when focus is gained and when it is lost, so either one restarts the
    /// hour counted for 'dedicated'.
    /// </summary>
    void OnApplicationFocus (bool focus)
    {
        // Reset active timer
        startedActiveTime = Time.time;

        // A full vault also restarts its ten-minute hoarder timer; a vault that is not full is
        // left unchanged.
        if (vaultFull) {
            vaultFullTime = Time.time;
        }
    } 

    static public bool ReportAchievement (string id, double progress = 100)
    {
        if (Social.localUser == null || !Social.localUser.authenticated) {
            return false;
        }

        // Cached ids return true without calling the platform. The true returned after
        // ReportProgress means only that the request was sent, because the result arrives later in
        // the callback.
        if (HasAchievement (id)) {
            return true;
        }

        Social.ReportProgress (id, progress, (bool result) => {
            if (result) {
                Debug.Log ("Reported achievement: " + id);
            } else {
                Debug.Log ("Failed to report achievement: " + id);
            }
        });

        return true;
    }

    void OnBlopsChanged (Obvaria.BlipBlop.Data.NNumBlopsChanged msg)
    {
        long change;
        // If the change fails to parse as a long, the whole message is dropped, including the
        // counter updates.
        bool parsed = long.TryParse (msg.change.ToString (), out change); 
        if (!parsed) {
            return;
        }

        // The counters are fed on every message, before the five-second check, so changes between
        // checks still count toward the rates. Each change is narrowed to int.
        if (change > 0) {
            blopCounter.Trigger ((int)change);
        } else if (change < 0) {
            purchaseCounter.Trigger ((int)-change);
        }

        if (Time.time - lastTotalBlopAchievementCheck < 5) {
            return;
        }

        lastTotalBlopAchievementCheck = Time.time;

        // 100 000 per minute
        if (blopCounter.LastMinute >= 100000) {
            ReportAchievement ("frenzy", 100);
        }

        // 10 000 per minute
        if (purchaseCounter.LastMinute >= 10000) {
            ReportAchievement ("investor", 100);
        }

        // 100 000 per minute
        if (purchaseCounter.LastMinute >= 100000) {
            ReportAchievement ("highrisk", 100);
        }

        // At least one hour since last reset of active timer
        if (Time.time - startedActiveTime >= 3600) {
            ReportAchievement ("dedicated", 100);
        }

        // The vault state is refreshed here as well, so hoarder can be reported without a
        // content-change message.
        CheckVaultFull ();
        if (vaultFull && Time.time - vaultFullTime >= 600) {
            ReportAchievement ("hoarder", 100);
        }


        long lifetimeBlops;
        // A parse failure logs an error and also skips the score submission below.
        parsed = long.TryParse (Obvaria.BlipBlop.Managers.SaveManager.saveData.numLifetimeBlops.ToString (), out lifetimeBlops); 
        if (!parsed) {
            Debug.LogError ("Failed to parse score " + Obvaria.BlipBlop.Managers.SaveManager.saveData.numLifetimeBlops);
            return;
        }

        ReportBlopAchievement (lifetimeBlops);

        // Score submission has its own five-second timestamp, updated only when a score is
        // actually sent.
        if (Time.time - lastScoreSubmitTime < 5) {
            return;
        }

        // Integer division: 1,234,567 blops submit 1234. 999 blops give 0, which is never sent
        // because it does not exceed the starting value of 0.
        long score = lifetimeBlops / 1000;

        if (score <= lastSubmittedScore) {
            return;
        }

        lastScoreSubmitTime = Time.time;
        lastSubmittedScore = score;

        Social.ReportScore (score, "blops", (bool success) => {
            if (success) {
                Debug.Log ("Submitted new score: " + score);
            } else {
                Debug.Log ("Failed to submit score.");
            }
        });
    }

    void OnBlipUpgrade (Obvaria.BlipBlop.Data.NBlipMultiplierChanged msg)
    {
        int multiplier;
        // If the parse fails, nothing is reported.
        bool parsed = int.TryParse (msg.multiplier.ToString (), out multiplier); 
        if (parsed) {
            ReportBlipUpgradeAchievement (multiplier);
        }
    }

    void OnLevelChanged (Obvaria.BlipBlop.Data.NLevelChanged msg)
    {
        ReportLevelAchievement (msg.level);
    }

    void OnPrestige (Obvaria.BlipBlop.Data.NPrestigeRankChanged msg)
    {
        // Prestige is also submitted to the 'prestige' leaderboard on every rank change, without
        // the time check or increase check used for blop scores.
        ReportPrestigeAchievement (msg.prestige);

        Social.ReportScore (msg.prestige, "prestige", (bool success) => {
            if (success) {
                Debug.Log ("Submitted new prestige score: " + msg.prestige);
            } else {
                Debug.Log ("Failed to submit score.");
            }
        });
    }

    /// <summary>
    /// Dispatched by ProcessAuthentication after a successful sign-in, with authenticated set to
    /// true.
    /// </summary>
    public class NGameCenterAuthChange : SollaVik.iMessage
    {
        public bool authenticated;
    }
}
