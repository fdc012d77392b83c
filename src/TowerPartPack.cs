/*
 * Fixed-size buffer of part prefabs with a forward-only cursor and a parallel array saying which
 * part carries a portal. InitPack must run before any other call; ResetIterator rewinds so
 * GetNextPart returns the refilled parts from index 0.
 */
using UnityEngine;

public class TowerPartPack {
    private GameObject[] parts;
    private PortalPosition[] portals;
    private PortalPosition portalPos = PortalPosition.Unset;

    private int currentInd = -1;

    public void InitPack(int size) {
        parts = new GameObject[size];
        portals = new PortalPosition[size];
    }

    public void ResetIterator() {
        currentInd = -1;
    }

    public void SetAt(int ind, GameObject part) {
        parts[ind] = part;
    }

    public GameObject GetNextPart() {
        if (currentInd + 1 < parts.Length) {
            return parts[++currentInd];
        }
        return null;
    }

    public PortalPosition GetPortalPosition() {
        // Throws if called before the first GetNextPart, while the cursor is -1.
        return portals[currentInd];
    }

    public void SetPortalPosition(PortalPosition portalPos) {
        this.portalPos = portalPos;

        int portalInd = Random.Range(0, portals.Length);
        for (int i = 0; i < portals.Length; i++) {
            portals[i] = PortalPosition.Unset;
        }

        switch (portalPos) {
            case PortalPosition.Left:
            case PortalPosition.Right:
                portals[portalInd] = portalPos;
                break;
            case PortalPosition.Both:
                portals[portalInd] = PortalPosition.Left;
                int secondPortalInd = Random.Range(0, portals.Length);
                // Both sides land on one index when the two random picks coincide, e.g. size 3
                // with picks 1 and 1 gives Both at index 1.
                portals[secondPortalInd] = portalInd == secondPortalInd ? PortalPosition.Both : PortalPosition.Right;
                break;
        }
    }
}
