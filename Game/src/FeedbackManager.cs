/*
 * Plays PlayMaker feedback prefabs one at a time and queues one retry when the slot is busy. The
 * shared PlayMaker global "CurrentFeedback" is the busy flag: LoadFeedback refuses to run while it
 * holds any object. When OnFeedback can't load, it remembers the id. Update then starts a 3-second
 * timer once the slot is free, and the timer calls OnFeedback again. Feedbacks are addressed by
 * their index in the feedbacks list, which AddFeedback hands out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

public class FeedbackManager : SingletonClass<FeedbackManager> {
    /// <summary>
    /// Per-feedback settings that OnFeedback copies into the matching FSM variables.
    /// </summary>
    public class Feedback {
        public string fsmName;
        public Vector2 moveDestination;
        public Vector2 lookAt;
        public int depthChange;
    }

    /// <summary>
    /// Set after the first Update whether or not the "Login" prefab actually loaded, so the attempt
    /// is made only once.
    /// </summary>
    private bool loginFeedbackPlayed;
    private FsmGameObject currentFeedback;

    /// <summary>
    /// -1 means no pending retry. Only one id is kept, so a later failed OnFeedback replaces an
    /// earlier one.
    /// </summary>
    private int nextFeedbackId = -1;
    private PrivateTimer nextFeedbackTimer;

    public List<Feedback> feedbacks = new List<Feedback>();

    public FeedbackManager() {
        currentFeedback = PlayMakerGlobals.Instance.Variables.FindFsmGameObject("CurrentFeedback");
    }

    /// <summary>
    /// The id must be a valid index into feedbacks, or the list indexer throws. Any FSM variable
    /// the prefab lacks is skipped, so a prefab may expose only some of Destination, LookAt,
    /// DepthChange and MainRoleAnimator.
    /// </summary>
    public void OnFeedback(int id) {
        var f = feedbacks[id];

        var fsm = LoadFeedback(f.fsmName);
        if (fsm == null) {
            nextFeedbackId = id;
            return;
        }
        // Clears the pending id and timer after a successful load, so the queued retry does not
        // replay.
        RemoveNextFeedback();

        RoleLog.Singleton.AddLog(string.Format("feedback {0}, dest({1},{2})", f.fsmName, (int)f.moveDestination.x, (int)f.moveDestination.y));

        var destination = fsm.FsmVariables.FindFsmVector2("Destination");
        if (destination != null) {
            destination.Value = f.moveDestination;
        }

        var lookAt = fsm.FsmVariables.FindFsmVector2("LookAt");
        if (lookAt != null) {
            lookAt.Value = f.lookAt;
        }

        var depthChange = fsm.FsmVariables.FindFsmInt("DepthChange");
        if (depthChange != null) {
            depthChange.Value = f.depthChange;
        }

        var animator = fsm.FsmVariables.FindFsmGameObject("MainRoleAnimator");
        if (animator != null) {
            animator.Value = MapGlobal.MainRole.m_animator.gameObject;
        }
    }

    // returns null if can't play this feedback
    private PlayMakerFSM LoadFeedback(string name) {
        // Any current object blocks loading, including the placeholder from FillEmpty, until
        // DestroyCurrent clears it.
        if (currentFeedback.Value != null) {
            return null;
        }

        var prefab = Resources.Load<GameObject>("Map/Feedback/" + name);
        if (prefab == null) {
            return null;
        }

        var feedback = GameObject.Instantiate(prefab);
        var fsm = feedback.GetComponent<PlayMakerFSM>();
        if (fsm == null) {
            GameObject.Destroy(feedback);
            return null;
        }

        // The idle FSM, role items, movement and dialog are torn down only after the prefab and
        // its PlayMakerFSM are confirmed.
        MapGlobal.DestroyIdleFsm();

        MapGlobal.MainRole.DestroyAllItems();
        MapGlobal.MainRole.StopIfMoving();
        RoleDialog.SetDialogVisible(MapGlobal.MainRole.dialogTrans, false);

        if (currentFeedback.Value != null) {
            GameObject.Destroy(currentFeedback.Value);
        }
        currentFeedback.Value = feedback;

        return fsm;
    }

    public void DestroyCurrent() {
        RemoveNextFeedback();

        if (currentFeedback.Value != null) {
            GameObject.Destroy(currentFeedback.Value);
        }
        currentFeedback.Value = null;
    }

    /// <summary>
    /// Must run every frame: the retry timer advances only here.
    /// </summary>
    public void Update() {
        if (!loginFeedbackPlayed) {
            LoadFeedback("Login");
            loginFeedbackPlayed = true;
        }

        if (nextFeedbackTimer != null) {
            nextFeedbackTimer.Update();
        }

        // The timer is created only when a retry is pending, no timer exists and the slot is
        // empty. The 3 seconds therefore count from the first Update that sees the slot free.
        if (nextFeedbackId >= 0 && nextFeedbackTimer == null && currentFeedback.Value == null) {
            nextFeedbackTimer = new PrivateTimer(3f, () => {
                NextFeedback();
            });
        }
    }

    /// <summary>
    /// Fills the slot with an empty object so every LoadFeedback returns null until DestroyCurrent.
    /// </summary>
    public void FillEmpty() {
        RemoveNextFeedback();
        currentFeedback.Value = new GameObject();
        currentFeedback.Value.name = "FeedbackManager Empty CurrentFeedback";
    }



    /// <summary>
    /// Reuses the index of an entry with the same fsmName and a destination within 0.01 units. For
    /// such a duplicate, the new lookAt and depthChange are ignored.
    /// </summary>
    public int AddFeedback(BuildingFeedback f) {
        for (int i = 0; i < feedbacks.Count; ++i) {
            var feedback = feedbacks[i];
            if (feedback.fsmName == f.fsmName) {
                if (Mathf.Abs((feedback.moveDestination - f.moveDestination).magnitude) < 0.01f)
                    return i;
            }
            
        }

        var fb = new Feedback();
        fb.fsmName = f.fsmName;
        fb.lookAt = f.lookAt;
        fb.depthChange = f.depthChange;
        fb.moveDestination = f.moveDestination;

        feedbacks.Add(fb);
        return feedbacks.Count - 1;
    }

    public void ClearRandomFeedback() {
        feedbacks.Clear();
        // A pending id indexes the cleared list.
        RemoveNextFeedback();




    }

    /// <summary>
    /// Stops any running timer as well as clearing the id, so its callback no longer fires.
    /// </summary>
    private void RemoveNextFeedback() {
        nextFeedbackId = -1;
        if (nextFeedbackTimer != null) {
            nextFeedbackTimer.NotifyDestroy();
        }
        nextFeedbackTimer = null;
    }

    private void NextFeedback() {
        // The timer is spent; a feedback that still can't load waits for a fresh one from Update.
        nextFeedbackTimer = null;
        OnFeedback(nextFeedbackId);
    }
}
