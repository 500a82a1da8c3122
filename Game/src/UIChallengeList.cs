/*
 * Window type that gives callers back, cloud-data, list-refresh and pet-position methods.
 */
using UnityEngine;

public class UIChallengeList : UIWindow
{
    public void OnBack(System.Action callback = null)
    {
    }

    public void InitCloudData()
    {
       
    }



    public void RefreshList()
    {
       
    }

    public void RefreshPetPosition()
    {
    }
}
