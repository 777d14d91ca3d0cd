// Plain stand-in for the sledding gameplay: a run slides at a steady speed (score = metres), picks up a
// coin every fixed distance, shows the theme's buffer effect for its first seconds and crashes at a random
// distance (a run lasts about 5 to 20 s).
using System.Collections.Generic;
using QUADETRA.QUADETRAUtils;
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    public List<GameObject> characters;
    public Buffers buffersScript;
    public float speed = 10f;
    public float coinDistance = 15f;
    public float bufferSeconds = 2f;

    private int currCharacter;
    private bool running;
    private bool bufferOn;
    private float distance;
    private float runTime;
    private float nextCoin;
    private float crashDistance;

    /// <summary>
    /// Shows the character of that skin index (the first one for an index with no character).
    /// </summary>
    public void SetPlayer(int skinIndex)
    {
        currCharacter = skinIndex >= 0 && skinIndex < characters.Count ? skinIndex : 0;
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].SetActive(i == currCharacter);
        }
    }

    public string GetPlayerName()
    {
        return AddSpaceToString.AddSpacesToSentence(characters[currCharacter].name, true);
    }

    public void StartRun()
    {
        if (bufferOn)
        {
            buffersScript.DisableBuffer();
        }
        distance = 0f;
        runTime = 0f;
        nextCoin = coinDistance;
        crashDistance = Random.Range(5f, 20f) * speed;
        buffersScript.ActivateBuffer();
        bufferOn = true;
        running = true;
    }

    /// <summary>
    /// The run holds while the game UI is hidden (store, prize machine, gift or settings open).
    /// </summary>
    private void Update()
    {
        GameManager gameManager = SingletonGO<GameManager>.Instance;
        if (!running || !gameManager.GameUIScript.gameObject.activeInHierarchy)
        {
            return;
        }

        runTime += Time.deltaTime;
        distance = Mathf.Min(distance + speed * Time.deltaTime, crashDistance);
        if (bufferOn && runTime >= bufferSeconds)
        {
            buffersScript.DisableBuffer();
            bufferOn = false;
        }
        while (nextCoin <= distance)
        {
            CollectablesManager.Instance.CollectCoin();
            nextCoin += coinDistance;
        }
        gameManager.GameUIScript.UpdateScoreText((int)distance);

        if (distance >= crashDistance)
        {
            running = false;
            if (bufferOn)
            {
                buffersScript.DisableBuffer();
                bufferOn = false;
            }
            gameManager.GameOver((int)distance);
        }
    }
}
