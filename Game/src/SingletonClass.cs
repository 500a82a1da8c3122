// Base of the game's managers: Singleton makes the one instance on first read, Instance only returns it.
public class SingletonClass<T> where T : class, new()
{
    private static T m_instance;

    public static T Singleton
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new T();
            }
            return m_instance;
        }
    }

    // Null until Singleton has been read once.
    public static T Instance
    {
        get { return m_instance; }
    }
}
