/*
 * Triggers a jump scare when the player's light goes from off to on. Update counts down a cooldown
 * and detects that switch-on. TryScare then requires an expired cooldown, no scare in progress and
 * a random roll at or below scareChance. A successful roll runs ScareRoutine, which shakes the
 * camera, plays the scare sound, spawns the monster on a circle around the player, removes it
 * after monsterDuration and picks a new random cooldown. The player and the light are found by tag
 * when not assigned.
 */
using UnityEngine;
using System.Collections;

public class ScareManager : MonoBehaviour
{
    [Header("Monster Settings")]
    public GameObject monsterPrefab;
    public float scareChance = 0.15f;
    public float monsterDuration = 0.8f;
    public float minCooldown = 5f;
    public float maxCooldown = 15f;
    public float spawnDistance = 3f;

    [Header("Audio")]
    public AudioClip scareSound;
    public AudioSource audioSource;

    [Header("References")]
    public Transform player;
    public UnityEngine.Rendering.Universal.Light2D playerLight;
    
    [Header("Shake Settings")]
    public float shakeDuration = 0.5f;
    public float shakeMagnitude = 0.5f;

    private bool isScareActive = false;
    /// <summary>
    /// Seconds until a scare may fire again; it is rolled between minCooldown and maxCooldown at
    /// start and after each scare.
    /// </summary>
    private float cooldownTimer = 0f;
    private GameObject currentMonster;
    private bool wasLightOn = false;

    void Start()
    {
        if (audioSource == null)
            audioSource = GetComponent<AudioSource>();

        if (player == null)
            player = GameObject.FindGameObjectWithTag("Player")?.transform;

        if (playerLight == null)
            playerLight = GameObject.FindGameObjectWithTag("Flashlight")?.GetComponent<UnityEngine.Rendering.Universal.Light2D>();

        // Rolling the cooldown here means no scare can fire during the first minCooldown seconds.
        cooldownTimer = Random.Range(minCooldown, maxCooldown);

        if (playerLight != null)
            wasLightOn = playerLight.enabled;
    }

    void Update()
    {
        // Scaled deltaTime is used, so the countdown stops while the game is paused.
        if (cooldownTimer > 0)
            cooldownTimer -= Time.deltaTime;

        if (playerLight != null)
        {
            bool isLightOn = playerLight.enabled;

            // Свет включился (был выключен, стал включён)
            if (!wasLightOn && isLightOn)
            {
                Debug.Log("💡 Свет ВКЛЮЧИЛСЯ! Проверяем скример...");
                TryScare();
            }

            // Only the off-to-on change calls TryScare. A switch-on during cooldown is simply used
            // up; nothing is queued.
            wasLightOn = isLightOn;
        }
    }

    void TryScare()
    {
        if (cooldownTimer > 0)
        {
            Debug.Log($"⏳ Скример на кулдауне: {cooldownTimer:F1} сек");
            return;
        }

        // The cooldown stays expired for the whole scare, so this flag is what stops a second
        // switch-on from starting an overlapping routine.
        if (isScareActive)
            return;

        float randomValue = Random.Range(0f, 1f);
        // With scareChance 0.15, a roll of 0.10 passes and a roll of 0.40 is rejected, so about
        // 15% of eligible switch-ons cause a scare.
        if (randomValue > scareChance)
        {
            Debug.Log($"🎲 Скример НЕ сработал (шанс {scareChance:P0}, выпало {randomValue:P0})");
            return;
        }

        Debug.Log($"👻 СКРИМЕР СРАБОТАЛ! (шанс {scareChance:P0})");
        StartCoroutine(ScareRoutine());
    }

    IEnumerator ScareRoutine()
    {
        isScareActive = true;

        // ТРЯСЁМ ЭКРАН!
        if (CameraShake.Instance != null)
        {
            CameraShake.Instance.Shake(shakeDuration, shakeMagnitude);
            Debug.Log($"📷 Тряска экрана! Длительность: {shakeDuration}, Сила: {shakeMagnitude}");
        }

        if (AudioManager.Instance != null && scareSound != null)
        {
            AudioManager.Instance.PlayScareSound();
        }

        if (monsterPrefab != null && player != null)
        {
            Vector2 spawnPos = GetSpawnPosition();
            currentMonster = Instantiate(monsterPrefab, spawnPos, Quaternion.identity);
            currentMonster.SetActive(true);
        }

        // WaitForSeconds runs on scaled time, so the monster stays on screen for as long as the
        // game is paused.
        yield return new WaitForSeconds(monsterDuration);

        if (currentMonster != null)
            Destroy(currentMonster);

        cooldownTimer = Random.Range(minCooldown, maxCooldown);
        isScareActive = false;
        Debug.Log($"👻 Скример закончился. Следующий через {cooldownTimer:F1} сек");
    }

    Vector2 GetSpawnPosition()
    {
        if (player == null)
            return Vector2.zero;

        // A uniform angle places the spawn anywhere on a circle of radius spawnDistance. For
        // example, 90° gives direction (0, 1), which is 3 units straight above the player by
        // default.
        float angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
        Vector2 direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        return (Vector2)player.position + direction * spawnDistance;
    }
}
