using UnityEngine;

/// <summary>
/// Draws a block's HP with one sprite a digit ("Number0".."Number9"), left to right; unused digit
/// sprites are hidden.
/// </summary>
public class NumberDrawer : MonoBehaviour
{
    public UISprite[] m_numbers;

    public void SetNumberRapid(int num)
    {
        string digits = num.ToString();
        for (int i = 0; i < m_numbers.Length; i++)
        {
            bool used = i < digits.Length;
            m_numbers[i].gameObject.SetActive(used);
            if (used)
            {
                m_numbers[i].spriteName = "Number" + digits[i];
            }
        }
    }
}
