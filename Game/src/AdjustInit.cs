/*
 * Registers the tracked counters with the AdjustManager singleton and hooks it to purchase
 * verification. Init must keep its order: SetEnable comes first, because AddType returns null on a
 * disabled manager. InitAndroid then adds each counter with its type and the counts that fire an
 * event, and ends with FinishInit. Each AddData maps one count to one event token, and a repeated
 * count or counter name makes Dictionary.Add throw.
 */
using UnityEngine;

public class AdjustInit
{
	public AdjustInit ()
	{
	}

    private static System.Action kp;

    public static void Init()
    {
		SingletonClass<AdjustManager>.Singleton.SetEnable();
        // A successful IAP verification goes to the manager's VerfyPurchase, which starts the SDK
        // purchase check, and a failed one sends a fixed event through VerifyFailed.
        IAPManager.verifySuccess = SingletonClass<AdjustManager>.Singleton.VerfyPurchase;
        IAPManager.verifyFailed = VerifyFailed;
        InitAndroid();
    }

    public static void InitAndroid()
    {
		// A Daily counter is zeroed whenever the manager sees a new day, so these thresholds can
		// fire again on each day the count reaches them.
		AdjustManager.TypeData typeData = SingletonClass<AdjustManager>.Singleton.AddType("life", AdjustManager.Type.Daily);
        typeData.AddData(3, "odcw3m");
        typeData.AddData(10, "cwrkgs");
        typeData.AddData(15, "faleve");

		// While a TimeStart("time") timer runs, Update sets this count to whole elapsed seconds,
		// so these keys fire after 20, 40, 60 and 80 minutes of that timer.
		typeData = SingletonClass<AdjustManager>.Singleton.AddType("time", AdjustManager.Type.Daily);
        typeData.AddData(1200, "b318yx");
        typeData.AddData(2400, "2nhk1c");
        typeData.AddData(3600, "wgdwu7");
        typeData.AddData(4800, "3tofq4");

		// OnLogin sets this counter to the length of the current run of consecutive login days, so
		// 3, 5 and 7 fire on those days of a run.
		typeData = SingletonClass<AdjustManager>.Singleton.AddType("daily_login", AdjustManager.Type.Repeat);
        typeData.AddData(3, "pthmu6");
        typeData.AddData(5, "f6lqet");
        typeData.AddData(7, "qcrdh4");

		// SaveCount never writes Level counters, so their counts start from zero at each launch
		// until they are set again.
		typeData = SingletonClass<AdjustManager>.Singleton.AddType("pass_lv", AdjustManager.Type.Level);
        typeData.AddData(1, "qzsnlf");
        typeData.AddData(5, "ud1tmr");
        typeData.AddData(10, "aoj151");
        typeData.AddData(20, "vw72x5");
		typeData.AddData(30, "uucamv");
        typeData.AddData(50, "x52x2z");
        typeData.AddData(100, "rrnq66");
        typeData.AddData(150, "rvc7fx");
        typeData.AddData(200, "2gwzjo");

		// For Unique counters the manager stores "token|count" after sending and saves it to DB,
		// so each of these thresholds reports only once.
		typeData = SingletonClass<AdjustManager>.Singleton.AddType("open_shop", AdjustManager.Type.Unique);
        typeData.AddData(5, "mcovqf");
        typeData.AddData(10, "a741yu");
        typeData.AddData(15, "v3l1gm");

		typeData = SingletonClass<AdjustManager>.Singleton.AddType("coins_times", AdjustManager.Type.Repeat);
        typeData.AddData(1000, "xxpt54");
        typeData.AddData(5500, "h5mb3m");
        typeData.AddData(22000, "bykucw");
		typeData.AddData(45000, "ecksef");
        typeData.AddData(115000, "y5mgji");
        typeData.AddData(250000, "l4n4k9");

		typeData = SingletonClass<AdjustManager>.Singleton.AddType("coins_user", AdjustManager.Type.Daily);
        typeData.AddData(1000, "dn2snj");
        typeData.AddData(5500, "3vk0r1");
        typeData.AddData(22000, "dvv6qc");
		typeData.AddData(45000, "k0y3nn");
        typeData.AddData(115000, "kv7tl1");
        typeData.AddData(250000, "1zlv9q");

		// All six purchase thresholds share one token and differ only in the revenue sent with it.
		// Repeat counters are not deduplicated, so the event fires every time the count equals a
		// key.
		typeData = SingletonClass<AdjustManager>.Singleton.AddType("purchase", AdjustManager.Type.Repeat);
        typeData.AddData(1000, "b5avjs", 0.99f, "USD");
        typeData.AddData(5500, "b5avjs", 4.99f, "USD");
        typeData.AddData(22000, "b5avjs", 9.99f, "USD");
		typeData.AddData(45000, "b5avjs", 19.99f, "USD");
        typeData.AddData(115000, "b5avjs", 49.99f, "USD");
        typeData.AddData(250000, "b5avjs", 99.99f, "USD");

		typeData = SingletonClass<AdjustManager>.Singleton.AddType("buy_bomb", AdjustManager.Type.Unique);
        typeData.AddData(3, "ms0ly9");
        typeData.AddData(5, "d4azlq");
        typeData.AddData(7, "fgb1nm");

		typeData = SingletonClass<AdjustManager>.Singleton.AddType("buy_ball", AdjustManager.Type.Unique);
        typeData.AddData(3, "il635h");
        typeData.AddData(5, "7tert1");
        typeData.AddData(7, "spi432");

		typeData = SingletonClass<AdjustManager>.Singleton.AddType("buy_bombball", AdjustManager.Type.Unique);
        typeData.AddData(3, "21cb0a");
        typeData.AddData(5, "n7o3rz");
        typeData.AddData(7, "dx19w6");

		typeData = SingletonClass<AdjustManager>.Singleton.AddType("pay_user", AdjustManager.Type.Unique);
        typeData.AddData(1, "fyhm9s");
        typeData.AddData(2, "la16z0");
        typeData.AddData(3, "atbscs");
        typeData.AddData(4, "dookgm");
        typeData.AddData(5, "gm1ac7");
        typeData.AddData(6, "dcbaeb");
        typeData.AddData(7, "zhz6a8");
        typeData.AddData(8, "6bcb4c");

		typeData = SingletonClass<AdjustManager>.Singleton.AddType("watch_time", AdjustManager.Type.Unique);
        typeData.AddData(3, "j9vdol");
        typeData.AddData(10, "lx44su");
        typeData.AddData(17, "h34izf");

		typeData = SingletonClass<AdjustManager>.Singleton.AddType("pay_user_lv", AdjustManager.Type.Level);
        typeData.AddData(50, "db4ul4");
        typeData.AddData(100, "6m3dae");
        typeData.AddData(150, "9005yk");
        typeData.AddData(200, "n4eer2");

        typeData = SingletonClass<AdjustManager>.Singleton.AddType("rate", AdjustManager.Type.Unique);
        typeData.AddData(1, "6uw72f");

        // Must follow every AddType call, because saved counts are looked up by these names.
        SingletonClass<AdjustManager>.Singleton.FinishInit();
    }

    private static void VerifyFailed()
    {
        SingletonClass<AdjustManager>.Singleton.TrackEvent("sfrsl6");
    }
}
