/*
 * Declares UIComic as a UIWindow subtype that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using HutongGames;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class UIComic : UIWindow {
}
