// Stand-in for NGUI's UIInput: keeps the typed value, fires onChange when it changes and onSubmit on Submit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    string m_value = "";

    public bool isSelected { get; set; }

    public string value
    {
        get { return m_value; }
        set
        {
            value = value ?? "";
            if (m_value != value)
            {
                m_value = value;
                EventDelegate.Execute(onChange);
            }
        }
    }

    public void Submit()
    {
        EventDelegate.Execute(onSubmit);
    }
}
