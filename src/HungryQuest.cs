/*
 * When the quest starts, turns every button in buttons into a hungry target. Clicking one after
 * the start plays the eating sound and particles, hides its bubble and button, clears isHungry and
 * counts one target.
 */
using UnityEngine;
using DG.Tweening;

public class HungryQuest : QuestItem {
	public AudioSource audioSourceForEating;
	public Sprite spriteForHungryIcon;
    protected override void InitQuestOnStart()
    {
        // Every listed button becomes a target, so the count needed comes from Init, not from
        // random picking.
        foreach (ButtonInArmy o in buttons)
        {
                SetObj(o);
        }
    }

    private void SetObj(ButtonInArmy obj)
    {
        obj.InitAsHungry(spriteForHungryIcon);
        obj.button.SetActive(true);
        obj.buttonB.onClick.AddListener(() =>
        {
            Find(obj);
        });
    }

    private void Find(ButtonInArmy obj)
    {
        if (_started)
        {
			audioSourceForEating.Play();
            obj.hungryParticle.Play();
            obj.bubble.SetActive(false);
            obj.button.SetActive(false);
            obj.isHungry = false;
            TargetClicked();
        }
    }
}
