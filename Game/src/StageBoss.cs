/*
 * Boss settings read from stage JSON (id, hit points, damage values, skill step, effect name,
 * skill type), plus runtime battle state that JsonIgnore leaves out.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
public class StageBoss {
	public int BossId;
	public int BossHp;
	public int SkillDmg;
	public int MegrimDmg;
	public int SkillStep;
	public string Effect;
	
	[JsonIgnore]
	public int SkillStepCD;
	[JsonIgnore]
	public int SkillDmgCD;
	[JsonIgnore]
	public BossState State;
	[JsonIgnore]
	public int Start;
	[JsonIgnore]
	public int End;
	[JsonIgnore]
	public int ChangeBlockCount;
	[JsonIgnore]
	public TBlockColor EffectColor;
	[JsonIgnore]
	public List<PowerDownEnum> ChangToPowerDown;
	[JsonIgnore]
	public PowerDownEnum UsePowerDown;
	[JsonIgnore]
	public int DmgInStep;
	[JsonIgnore]
	public int LastStateChangeLeftStep;  //boss falls asleep at left step.
	
	public BossSkillType SkillType;
	[JsonIgnore] //used when bosscaptureblock
	public int BossHp1;

	/// <summary>
	/// ChangToPowerDown is allocated here because JSON never fills it, so callers can add to it
	/// without a null check.
	/// </summary>
	public StageBoss() {
		ChangToPowerDown = new List<PowerDownEnum>();
	}
}
