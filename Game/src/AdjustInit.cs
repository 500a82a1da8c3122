using UnityEngine;

public class AdjustInit
{
	public AdjustInit ()
	{
	}

    private static System.Action kp;

    /// <summary>
    /// Order matters: SetEnable must run first because AddType returns null while disabled.
    /// FinishInit runs last because it restores saved counts by type name.
    /// </summary>
    public static void Init()
    {
		SingletonClass<AdjustManager>.Singleton.SetEnable();
        IAPManager.verifySuccess = SingletonClass<AdjustManager>.Singleton.VerfyPurchase;
        IAPManager.verifyFailed = VerifyFailed;
        InitAndroid();
    }

    public static void InitAndroid()
    {
		// Each key is the exact count that fires its event. A count that jumps past a key never
		// fires it. Keys within one type must be distinct, or Dictionary.Add throws.
		AdjustManager.TypeData type1 = SingletonClass<AdjustManager>.Singleton.AddType("life", AdjustManager.Type.Daily);
        type1.AddData(3, "odcw3m");
        type1.AddData(10, "cwrkgs");
        type1.AddData(15, "faleve");

		// If driven by TimeStart, the count is whole seconds, so 1200 is 20 minutes and 4800 is 80
		// minutes.
		type1 = SingletonClass<AdjustManager>.Singleton.AddType("time", AdjustManager.Type.Daily);
        type1.AddData(1200, "b318yx");
        type1.AddData(2400, "2nhk1c");
        type1.AddData(3600, "wgdwu7");
        type1.AddData(4800, "3tofq4");

		type1 = SingletonClass<AdjustManager>.Singleton.AddType("daily_login", AdjustManager.Type.Repeat);
        type1.AddData(3, "pthmu6");
        type1.AddData(5, "f6lqet");
        type1.AddData(7, "qcrdh4");

		type1 = SingletonClass<AdjustManager>.Singleton.AddType("pass_lv", AdjustManager.Type.Level);
        type1.AddData(1, "qzsnlf");
        type1.AddData(5, "ud1tmr");
        type1.AddData(10, "aoj151");
        type1.AddData(20, "vw72x5");
		type1.AddData(30, "uucamv");
        type1.AddData(50, "x52x2z");
        type1.AddData(100, "rrnq66");
        type1.AddData(150, "rvc7fx");
        type1.AddData(200, "2gwzjo");

		// Unique types report each event id and count pair once, and that record is kept across
		// sessions.
		type1 = SingletonClass<AdjustManager>.Singleton.AddType("open_shop", AdjustManager.Type.Unique);
        type1.AddData(5, "mcovqf");
        type1.AddData(10, "a741yu");
        type1.AddData(15, "v3l1gm");

		type1 = SingletonClass<AdjustManager>.Singleton.AddType("coins_times", AdjustManager.Type.Repeat);
        type1.AddData(1000, "xxpt54");
        type1.AddData(5500, "h5mb3m");
        type1.AddData(22000, "bykucw");
		type1.AddData(45000, "ecksef");
        type1.AddData(115000, "y5mgji");
        type1.AddData(250000, "l4n4k9");

		type1 = SingletonClass<AdjustManager>.Singleton.AddType("coins_user", AdjustManager.Type.Daily);
        type1.AddData(1000, "dn2snj");
        type1.AddData(5500, "3vk0r1");
        type1.AddData(22000, "dvv6qc");
		type1.AddData(45000, "k0y3nn");
        type1.AddData(115000, "kv7tl1");
        type1.AddData(250000, "1zlv9q");

		// All purchase keys share one event id and differ only in revenue. For example, reaching
		// exactly 5500 reports 4.99 USD.
		type1 = SingletonClass<AdjustManager>.Singleton.AddType("purchase", AdjustManager.Type.Repeat);
        type1.AddData(1000, "b5avjs", 0.99f, "USD");
        type1.AddData(5500, "b5avjs", 4.99f, "USD");
        type1.AddData(22000, "b5avjs", 9.99f, "USD");
		type1.AddData(45000, "b5avjs", 19.99f, "USD");
        type1.AddData(115000, "b5avjs", 49.99f, "USD");
        type1.AddData(250000, "b5avjs", 99.99f, "USD");

		type1 = SingletonClass<AdjustManager>.Singleton.AddType("buy_bomb", AdjustManager.Type.Unique);
        type1.AddData(3, "ms0ly9");
        type1.AddData(5, "d4azlq");
        type1.AddData(7, "fgb1nm");

		type1 = SingletonClass<AdjustManager>.Singleton.AddType("buy_ball", AdjustManager.Type.Unique);
        type1.AddData(3, "il635h");
        type1.AddData(5, "7tert1");
        type1.AddData(7, "spi432");

		type1 = SingletonClass<AdjustManager>.Singleton.AddType("buy_bombball", AdjustManager.Type.Unique);
        type1.AddData(3, "21cb0a");
        type1.AddData(5, "n7o3rz");
        type1.AddData(7, "dx19w6");

		type1 = SingletonClass<AdjustManager>.Singleton.AddType("pay_user", AdjustManager.Type.Unique);
        type1.AddData(1, "fyhm9s");
        type1.AddData(2, "la16z0");
        type1.AddData(3, "atbscs");
        type1.AddData(4, "dookgm");
        type1.AddData(5, "gm1ac7");
        type1.AddData(6, "dcbaeb");
        type1.AddData(7, "zhz6a8");
        type1.AddData(8, "6bcb4c");

		type1 = SingletonClass<AdjustManager>.Singleton.AddType("watch_time", AdjustManager.Type.Unique);
        type1.AddData(3, "j9vdol");
        type1.AddData(10, "lx44su");
        type1.AddData(17, "h34izf");

		type1 = SingletonClass<AdjustManager>.Singleton.AddType("pay_user_lv", AdjustManager.Type.Level);
        type1.AddData(50, "db4ul4");
        type1.AddData(100, "6m3dae");
        type1.AddData(150, "9005yk");
        type1.AddData(200, "n4eer2");

        type1 = SingletonClass<AdjustManager>.Singleton.AddType("rate", AdjustManager.Type.Unique);
        type1.AddData(1, "6uw72f");

        // Must come after every AddType, since restoring a saved name that is not registered
        // throws.
        SingletonClass<AdjustManager>.Singleton.FinishInit();
    }

    /// <summary>
    /// Reports a plain event directly. It bypasses the counters and the Unique check.
    /// </summary>
    private static void VerifyFailed()
    {
        SingletonClass<AdjustManager>.Singleton.TrackEvent("sfrsl6");
    }
}
