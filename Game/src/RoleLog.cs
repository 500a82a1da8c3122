/// <summary>
/// Logging singleton whose methods all have empty bodies, so every call does nothing; AddLog(str)
/// forwards to AddLogMainRole.
/// </summary>
public class RoleLog : SingletonClass<RoleLog> {

    public RoleLog() {

    }

    public void AddLog(string name, string str) {
    }

    public void AddLog(string str) {
        AddLogMainRole(str);
    }

    public void AddLogCat(string str) {
    }

    public void AddLogMainRole(string str) {
    }


    public void Export() {
    }

    public void CloseStream() {
    }
}
