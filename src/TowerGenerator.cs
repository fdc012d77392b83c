/*
 * Supplies tower part prefabs in packs of random picks and decides where portals appear, tuned by
 * the current score. Score updates arrive through the OnScoreChange notification and select a
 * difficulty stage, whose probabilities weight the portal choice. GetPart hands out parts from a
 * TowerPartPack, refilling it with random prefabs and a new portal layout when it runs out.
 * GetPortal then reports the portal for the part just handed out.
 */
using UnityEngine;
using UnityEngine.UI;

public class TowerGenerator : MonoBehaviour {
    [SerializeField]
    private int packSize = 3;
    [HideInInspector]
    [SerializeField]
    private DifficultyStage[] difficultyStages;
    [SerializeField]
    private GameObject[] towerPartPrefabs;
    [SerializeField]
    private GameObject tutorialTowerPart;
    private float[] towerPartWeights;

    private TowerPartPack partPack;

    private int score;
    private DifficultyStage currentDifficultyStage;

    private void Awake() {
        NotificationManager.Subscribe(this, "OnScoreChange");
        UpdateDifficulty();
    }

    private void OnScoreChange(int newScore) {
        score = newScore;
        UpdateDifficulty();
    }

    private void UpdateDifficulty() {
        // Needs at least one stage ordered by ascending startingFromScore; e.g. starts 0, 10, 25
        // with score 12 pick stage 1, and score 30 matches no range and keeps the last stage.
        currentDifficultyStage = difficultyStages[difficultyStages.Length - 1];
        for (int i = 0; i < difficultyStages.Length - 1; i++) {
            if (score >= difficultyStages[i].startingFromScore && score < difficultyStages[i + 1].startingFromScore) {
                currentDifficultyStage = difficultyStages[i];
                return;
            } else {
                currentDifficultyStage = difficultyStages[difficultyStages.Length - 1];
            }
        }
    }

    public GameObject GetPart(bool tutorial = false) {
        if (tutorial) {
            return tutorialTowerPart;
        }

        GameObject part = null;
        if (partPack != null) {
            part = partPack.GetNextPart();
        }

        // An exhausted pack returns null, so the same pack object is refilled and its first part
        // returned.
        if (partPack == null || !part) {
            CreatePack();
        }

        return part ? part : partPack.GetNextPart();
    }

    private GameObject GetRandomPart() {
        int part = Random.Range(0, towerPartPrefabs.Length);
        return towerPartPrefabs[part];
    }

    public PortalPosition GetPortal() {
        // Valid only after GetPart, since the pack cursor starts at -1.
        return partPack.GetPortalPosition();
    }

    private void CreatePack() {
        if (partPack == null) {
            partPack = new TowerPartPack();
            partPack.InitPack(packSize);
        }

        partPack.ResetIterator();
        for (int i = 0; i < packSize; i++) {
            partPack.SetAt(i, GetRandomPart());
        }

        partPack.SetPortalPosition(GetRandomPortalPosition());
    }

    private PortalPosition GetRandomPortalPosition() {
        if (score == 0) {
            // Integer Range excludes its upper bound, so this yields 2 or 3.
            int side = Random.Range(2, 4);
            return (PortalPosition)side;
        }

        PortalPosition portalPos = PortalPosition.Unset;
        float portalSide = Random.Range(0f, 1f);
        float probability = 0;
        // Cumulative pick: probabilities 0.5, 0.3, 0.2 and a roll of 0.6 pass index 0 (0.5) and
        // stop at index 1 (0.8); if they sum to no more than the roll, Unset is returned.
        for (int i = 0; i < currentDifficultyStage.probabilities.Length; i++) {
            probability += currentDifficultyStage.probabilities[i];
            if (portalSide < probability) {
                portalPos = (PortalPosition)i;
                break;
            }
        }

        return portalPos;
    }

    private void ResetPartWeights() {
        float normalWeight = 1f / towerPartWeights.Length;
        for (int i = 0; i < towerPartWeights.Length; i++) {
            towerPartWeights[i] = normalWeight;
        }
    }
}
