/*
 * Asset holding one achievement story: its achievement, a localization key for the title,
 * hashtags, photo, two avatars and two titled comments, loaded by StoryHAndler and shown by
 * StoryItem.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StoryData", menuName = "StoryData", order = 1)]
public class StoryData : ScriptableObject
{
    public StoryInfo Story;

    [System.Serializable]
    public class StoryInfo
    {
        public AchievmentEnum typeOfStory;
        public string NameOfStory;
        public string HashTags;
        public Sprite Photo;
        public Sprite ava1;
        public Sprite ava2;
        public string firstCommentTitle;
        public string firstComment;
        public string secondCommentTitle;
        public string secondComment;
    }
}
