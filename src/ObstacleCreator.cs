/*
 * Recycles a fixed pool of 10 obstacles, created inactive at the spawner's position. Once play
 * starts, each frame reuses at most one inactive obstacle at the spawner's y with a random x. It
 * does so only when the last placed obstacle has risen above the camera's y minus 3.5. Obstacles
 * more than 5 units above the camera are deactivated so they can be reused. deactivateAll returns
 * the pool to its start state for a restart.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObstacleCreator : MonoBehaviour
{
    public GameObject obstaclePrefab;
    public Material gradient;

    List<GameObject> obstaclePool;
    float obstacleStartY;
    Camera cam;
    /// <summary>
    /// The most recently placed obstacle; its height decides when the next one may appear.
    /// </summary>
    GameObject bottomMostObstacle;
    Vector3 screenBounds;

    void Start()
    {
        obstaclePool = new List<GameObject>();
        setObstaclePool();
        // The world x of the screen's top-right corner serves as the plus-or-minus range for spawn
        // x.
        screenBounds = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 1));
        cam = Camera.main;
    }

    void Update()
    {
        spawnObstacle();
        foreach (GameObject obstacle in obstaclePool)
        {
            float obstaclePos = obstacle.transform.position.y;
            float camPosY = cam.transform.position.y;

            // Pushing obstacles back to inactive is what frees them for spawnObstacle.
            if (obstaclePos > camPosY + 5f)
            {
                obstacle.SetActive(false);
            }
        }
    }

    void spawnObstacle()
    {
        if (GameManager.Instance.game.hasPlayerStarted)
        {
            foreach (GameObject obstacle in obstaclePool)
            {
                if (!obstacle.activeSelf)
                {
                    // After a reset, the first inactive obstacle is only positioned and recorded,
                    // not activated; a later frame's else branch does the activating.
                    if (bottomMostObstacle == null)
                    {
                        Vector3 screenPos = new Vector3(Random.Range(-screenBounds.x, screenBounds.x), this.transform.position.y, 0f);
                        obstacle.transform.position = screenPos;
                        bottomMostObstacle = obstacle;
                        break;
                    }
                    else
                    {
                        // With the camera at y -20, a new obstacle appears only once the last one
                        // is above -23.5.
                        if (bottomMostObstacle.transform.position.y > cam.transform.position.y - 3.5f)
                        {
                            Vector3 screenPos = new Vector3(Random.Range(-screenBounds.x, screenBounds.x), this.transform.position.y, 0f);
                            obstacle.transform.position = screenPos;
                            obstacle.SetActive(true);
                            // Children turned off during play are reactivated, so a reused
                            // obstacle comes back whole.
                            for(int i = 0; i < obstacle.transform.childCount; i++)
                            {
                                obstacle.transform.GetChild(i).gameObject.SetActive(true);
                            }
                            bottomMostObstacle = obstacle;
                            break;
                        }
                    }
                }
            }
        }
    }

    void setObstaclePool()
    {
        for (int i = 0; i < 10; i++)
        {
            Vector3 screenPos = new Vector3(Random.Range(-screenBounds.x, screenBounds.x), this.transform.position.y, this.transform.position.z);
            // Records the spawner's y, which deactivateAll uses to move obstacles back.
            obstacleStartY = screenPos.y;
            GameObject obstacle = Instantiate(obstaclePrefab, screenPos, Quaternion.identity);
            obstacle.SetActive(false);
            obstaclePool.Add(obstacle);
        }
    }

    public void deactivateAll()
    {
        // Walks indexes 0 to 9, the pool size built by setObstaclePool.
        for (int i = 0; i < 10; i++)
        {
            GameObject obstacle = obstaclePool[i];
            obstacle.transform.position = new Vector3(obstacle.transform.position.x, obstacleStartY, obstacle.transform.position.z);
            obstacle.SetActive(false);
            // Clearing this sends the next spawn down the first-placement branch.
            bottomMostObstacle = null;
        }
    }

}
