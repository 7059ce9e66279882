/*
 * Keeps the score and per-item flags in PlayerPrefs and saves after every write. An item counts as
 * purchased once its key exists, and the stored value tells active (1) from inactive (0).
 */
using UnityEngine;
public class GameData {
    public GameData() {
    }
    public void IncreaseScoreBy(int scoreToAdd) {
        // A missing score key reads as 0, so the first call just stores scoreToAdd.
        PlayerPrefs.SetInt("score", PlayerPrefs.GetInt("score") + scoreToAdd);
        PlayerPrefs.Save();
        Debug.Log(PlayerPrefs.GetInt("score"));
    }
    public int GetScore() {
        return PlayerPrefs.GetInt("score");
    }
    public bool IsItemPurchased(string itemName) {
        return PlayerPrefs.HasKey(itemName);
    }
    public bool IsItemActvive(string itemName) {
        return PlayerPrefs.HasKey(itemName) && PlayerPrefs.GetInt(itemName) == 1;
    }
    public bool IsItemInActvive(string itemName) {
        return PlayerPrefs.HasKey(itemName) && PlayerPrefs.GetInt(itemName) == 0;
    }
    public void MarkAsPurchased(string itemName) {
        // Writes the same 1 as MarkAsActive, so a newly purchased item starts out active.
        PlayerPrefs.SetInt(itemName, 1);
        PlayerPrefs.Save();
    }
    public void MarkAsActive(string itemName) {
        PlayerPrefs.SetInt(itemName, 1);
        PlayerPrefs.Save();
    }
    public void MarkAsInActve(string itemName) {
        PlayerPrefs.SetInt(itemName, 0);
        PlayerPrefs.Save();
    }
}
