// Base of the game's managers: Singleton makes the one instance on first read, Instance only returns it.
public class SingletonClass<T> where T : class, new()
{
    private static T s_instance;

    public static T Singleton
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new T();
            }
            return s_instance;
        }
    }

    // Null until Singleton has been read once.
    public static T Instance
    {
        get { return s_instance; }
    }
}
