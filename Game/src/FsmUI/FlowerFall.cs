/*
 * UI component listed in the menu as Game/UI/FlowerFall; its Init hook is empty.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace FsmUI
{
  [AddComponentMenu("Game/UI/FlowerFall")]
  public class FlowerFall : FsmUI
  {
    protected override void Init()
    {
    }
  }
}
