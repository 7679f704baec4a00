/*
 * Saved state for one animal: its unlock status and the dish it wants next. The porridge colour is
 * stored as a four-float RGBA array, and the previous colour is kept as well. GenerateDish runs
 * only when needNewDish is set, and ActivateIdle sets it. GenerateDish picks a random colour from
 * the gameplay settings and chooses pie or porridge. Two PlayerPrefs counters, shared by all
 * animals, limit the same dish type to two in a row.
 */
using UnityEngine;

[System.Serializable]
public class AnimalProgress {
    public enum UnlockType
    {
        Closed, OpenedForAds, Unlocked,
    }

    public UnlockType unlockType;
    public bool isJustOpened;
    /// <summary>
    /// Starts true, so the first colour request creates a dish.
    /// </summary>
    public bool needNewDish = true;
    public float[] porridgeColor;
    public float[] previousPorridgeColor;
    public DishType dishType;
    public string animalId;
    public AnimalProgress(string animalId, bool justOpened, UnlockType unlockType) {
        Debug.LogFormat(">>>>>> {0} {1} {2}", animalId, justOpened, unlockType);
        this.unlockType = unlockType;
        this.isJustOpened = justOpened;
        this.animalId = animalId;
    }

    public Color GetPorridgeColor() {
        // Generates lazily when the stored colour is missing or has the wrong length.
        if (porridgeColor == null || porridgeColor.Length != 4) {
            GenerateDish();
        }
        return new Color(porridgeColor[0], porridgeColor[1], porridgeColor[2], porridgeColor[3]);
    }

    /// <summary>
    /// Falls back to opaque white (1,1,1,1) and stores it, for the first dish before any previous
    /// colour exists.
    /// </summary>
    public Color GetPreviousPorridgeColor() {
        if (previousPorridgeColor == null || previousPorridgeColor.Length != 4) {
            this.previousPorridgeColor = new float[4];
            this.previousPorridgeColor[0] = 1;
            this.previousPorridgeColor[1] = 1;
            this.previousPorridgeColor[2] = 1;
            this.previousPorridgeColor[3] = 1;
        }
        return new Color(previousPorridgeColor[0], previousPorridgeColor[1], previousPorridgeColor[2], previousPorridgeColor[3]);
    }

    public void ActivateIdle() {
        needNewDish = true;
    }

    public void GenerateDish() {
        if (!needNewDish) {
            return;
        }
        // Cleared before generating, so repeated calls keep the same dish until ActivateIdle runs
        // again.
        needNewDish = false;
        // The old colour becomes the previous one before being replaced.
        if (porridgeColor != null && porridgeColor.Length == 4) {
            this.previousPorridgeColor = new float[4];
            previousPorridgeColor[0] = porridgeColor[0];
            previousPorridgeColor[1] = porridgeColor[1];
            previousPorridgeColor[2] = porridgeColor[2];
            previousPorridgeColor[3] = porridgeColor[3];
        }

        // The integer Random.Range excludes the upper bound, so every list index can be chosen.
        Color colorToDo = GameplaySettings.Instance.feedGameplaySettings.porridgeColors[Random.Range(0, GameplaySettings.Instance.feedGameplaySettings.porridgeColors.Count)];
        porridgeColor = new float[4];
        porridgeColor[0] = colorToDo.r;
        porridgeColor[1] = colorToDo.g;
        porridgeColor[2] = colorToDo.b;
        porridgeColor[3] = colorToDo.a;

        // The integer overload gives 0..99, so the porridge-leaning branch (<= 50) is taken 51
        // times in 100.
        float random = Random.Range(0, 100);
        dishType = DishType.Porridge;

        string key = "Feeding";
        if (random <= 50)
        {
            // "Feeding" counts consecutive porridge dishes and "FeedingPie" counts consecutive
            // pies. Each is checked before it is incremented, so counts of 0 and 1 allow a repeat
            // and 2 forces a switch. For example, with Feeding = 2 and random = 30, the dish
            // becomes a pie, Feeding is reset to 0 and FeedingPie rises to 1.
            var count = PlayerPrefs.GetInt(key, 0);
            if(count >= 2)
            {
                dishType = DishType.Pie;
                key = "FeedingPie";
                PlayerPrefs.SetInt("Feeding", 0);
            }
            else
            {
                dishType = DishType.Porridge;
                key = "Feeding";
                PlayerPrefs.SetInt("FeedingPie", 0);
            }

        } 
        else
        {
            var count = PlayerPrefs.GetInt("FeedingPie", 0);
            if (count >= 2) {
                dishType = DishType.Porridge;
                key = "Feeding";
                PlayerPrefs.SetInt("FeedingPie", 0);
            } else {
                dishType = DishType.Pie;
                key = "FeedingPie";
                PlayerPrefs.SetInt("Feeding", 0);
            }
        }
        // Increments the counter of the chosen type after the other one has been reset.
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
        Debug.Log("New dish is " + dishType.ToString() + " por count=" + PlayerPrefs.GetInt("Feeding", 0) + " pie count=" + PlayerPrefs.GetInt("FeedingPie", 0));
    }
}
