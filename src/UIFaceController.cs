/*
 * Sets the face image to faces[i], where i is the first index whose levels entry exceeds the
 * level, or 0 if none; a random 10% of calls force index 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFaceController : MonoBehaviour
{
    public Sprite[] faces;
    public int[] levels;
    public Image face;

	void Start ()
    {
	
	}
	
    public void ChangeFace(int level)
    {
        int index = 0;
        // With levels {5, 10} and level 7, the index becomes 1.
        for (int i = 0; i < levels.Length; i++)
        {
            if(levels[i] > level)
            {
                index = i;
                break;
            }
        }

        if(Random.value > 0.9f)
        {
            index = 0;
        }

        face.sprite = faces[index];
        face.SetNativeSize();
    }
}
