/*
 * Village button that opens the tasks window and shows a badge. Refresh counts active tasks and
 * timer tasks whose time has run out, plus active daily tasks, and updates the number only when
 * that count changes. While any task is completed, the number is swapped for a completion icon
 * with a pulse animation. iconAnimation stores the last completed state, so the animation
 * component is added or removed only when that state changes.
 */
using System.Linq;

namespace CustomAssets.CustomComponents.Buttons
{
    using UnityEngine;

    internal class TasksButtonScript : ButtonScript
    {
        public TextBoxWidthScript lbAvaiableTasks;
        public GameObject goAvaiableTasks;

        public GameObject icon, completeIcon;

        private int LastTasksCount;
        private bool iconAnimation;
        public override void Start()
        {
            // A count is never negative, so -1 forces the first Refresh to update the badge.
            this.LastTasksCount = -1;

            this.OnClickMethod = delegate
            {
                ElementManager.Get<TasksWindowScript>("WindowType." + WindowType.TASKS).openFromVillage = true;
                WindowManager.OpenWindow(WindowType.TASKS, true);
            };
        }


        public void Refresh()
        {
            // For example, 1 active task, 1 timer task at 0 and 1 timer task with time left give
            // 2.
            int val =
                TasksManager.GetTasks().Count((s) =>
                    s.status == TasksManager.TaskState.ACTIVE ||
                        (s.status == TasksManager.TaskState.TIMER && s.Time <= 0f));

            // All returns true on an empty list, so having no general tasks also sets the count to
            // 2.
            if (TasksManager.GetTasks().All((q) => q.status == TasksManager.TaskState.LOCKED))
            {
                val = 2;
            }

            int currentTasks = val +
                               TasksManager.GetDailyTasks()
                                           .Count(task => task.Value.status == TasksManager.TaskState.ACTIVE);

            bool completedTasks = TasksManager.AnyGeneralCompleted() || TasksManager.AnyDailyCompleted();

            if (currentTasks != this.LastTasksCount)
            {
                this.LastTasksCount = currentTasks;

                // A count of zero hides the badge.
                if (currentTasks <= 0)
                {
                    this.goAvaiableTasks.SetActive(false);
                }
                else
                {
                    this.goAvaiableTasks.SetActive(true);
                    this.lbAvaiableTasks.SetText(currentTasks);
                }
            }

            if (completedTasks)
            {
                if(!iconAnimation)
                {
                    // The pulse is set up with duration 0.6 and target scale 1.1, and it is added
                    // only when the completed state first appears.
                    TutorialArrowAnimation tut = icon.AddComponent<TutorialArrowAnimation>();
                    tut.duration = 0.6f;
                    tut.targetScale = new Vector2(1.1f, 1.1f);

                    lbAvaiableTasks.gameObject.SetActive(false);
                    completeIcon.gameObject.SetActive(true);
                }

                // The badge stays visible while completions exist, even with a count of zero.
                goAvaiableTasks.SetActive(true);
                
                    
            }
            else
            {
                if (iconAnimation)
                {
                    Destroy(icon.GetComponent<TutorialArrowAnimation>());
                    // Resets the icon's scale, which the removed animation may have changed.
                    icon.transform.localScale = Vector3.one;

                    lbAvaiableTasks.gameObject.SetActive(true);
                    completeIcon.gameObject.SetActive(false);

                    // Badge visibility is otherwise updated only when the count changes, so an
                    // unchanged zero count needs this hide here.
                    if (currentTasks <= 0)
                    {
                        this.goAvaiableTasks.SetActive(false);
                    }
                }
            }
            // Stored so the next call can tell whether the completed state changed.
            iconAnimation = completedTasks;

        }
    }
}
