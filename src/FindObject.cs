/*
 * One quest variant: picks about q.Quantity of its objs as targets at random and tells each one
 * whether it is used. A click on a target counts toward the quest only once the quest has started.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class FindObject : QuestItem
{


    public ObjectFindObject[] objs;

    protected override void SetQuest()
    {
        float curNumbOfTargets = q.Quantity;
        float numberofObjsForQuest = objs.Length;
        foreach (ObjectFindObject o in objs)
        {
            // Each object's chance is the targets still needed over the objects still left. With 2
            // needed from 4 the first gets 0.5, and once none are needed the chance is 0.
            if (curNumbOfTargets / numberofObjsForQuest > UnityEngine.Random.value)
            {
                SetObj(o);
                curNumbOfTargets--;
                numberofObjsForQuest--;
            }
            else
            {
                o.Init(false);
                numberofObjsForQuest--;
                if (curNumbOfTargets <= 0)
                {
                    o.Init(false);
                }
            }
        }
    }

    private void SetObj(ObjectFindObject obj)
    {
        obj.Init(true);
        // Clicks made before StartQuest are dropped by the _started check in Find.
        obj.button.onClick.AddListener(() =>
        {
            Find(obj);
        });
    }

    private void Find(ObjectFindObject obj)
    {
        if (_started)
        {
            obj.SetClicked();
            TargetClicked();
        }
    }

}
