// Local notifications: made at loading step 1; nothing in the game schedules one, so it holds nothing.
public class NotificationManager
{
}
