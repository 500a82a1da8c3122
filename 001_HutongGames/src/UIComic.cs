using vp_Snapshot;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Match3.Scripts.Game;
using HutongGames;
using Match3.Util;
using Assets.Scripts.Gameplay.Storage.DataAdapter.Vo;
using Assets.Scripts.Gameplay.Storage.DataAdapter;
using EasyMobile;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Assets.Script.ThridParty.Zenlog;
using Assets.Scripts.Authentication.Aes;
using EasyMobile.Internal.Adjust;
using AdjustSdk;
using Facebook.Unity.Canvas;
using Facebook.Unity;
using Match3.Scripts.View.Vo;
using Match3.Scripts.View;
using Match3;
using Match3.Scripts.PopDialog;

/// <summary>
/// Empty window type; all behaviour comes from UIWindow.
/// </summary>
public class UIComic : UIWindow {
}
