/*
 * Keeps a shadow object on the ground below its actor's biped bone. InitActorShadow sets the
 * PropGround ray mask and fetches the biped; until then OnUpdate returns at once. Start and
 * OnUpdate rotate the shadow to the stage's shadow angle and scale it by the character controller
 * radius and the stage shadow length, retrying the scale until a stage environment exists.
 * OnUpdate casts straight down on each call, places the shadow just above the hit and hides it
 * when no ground is found.
 */
using UnityEngine;


public class ActorShadow : MonoBehaviour
{
    public bool IgnoreCharacterRadius = false;
    public bool IgnoreEnvirionmentRotation = false;
    public bool IgnoreEnvirionmentScale = false;

    private ActorController _actorController;

    private Transform m_Biped;

    private int m_LayerMask;

    private bool m_appliedScale;                // 환경 스케일링 변수 최초 설정 체크

    public void InitActorShadow()
    {
        m_LayerMask = 1 << LayerMask.NameToLayer("PropGround");
        // 몬스터 생성시 카메라 준비가 안되었는데 InitActorShadow를 호출 할 경우가 있음
        m_Biped = GetActorController().actorAnimation.GetBiped();
    }

    void Start()
    {
        // 캐릭터에는 EnvironmentScript가 없음
        if (IgnoreEnvirionmentRotation == false)
            UpdateRotation();

        if (IgnoreEnvirionmentScale == false)
            UpdateScale();
    }

    void UpdateRotation()
    {
        if (EnvironmentScript.Instance != null)
        {
            this.transform.rotation = Quaternion.Euler(0f, EnvironmentScript.Instance.m_stageEnvironment.ShadowRotation, 0f);
        }
    }

    /// <summary>
    /// Width is 3 times the controller radius clamped to at least 1, and depth multiplies that by
    /// half the stage shadow length. With ShadowLength 2, radius 1.5 gives (4.5, 1, 4.5) and radius
    /// 0.5 gives (3, 1, 3); IgnoreCharacterRadius fixes the width at 3.
    /// </summary>
    void UpdateScale()
    {
        float shadowlengthScale;

        if (IgnoreCharacterRadius == true)
        {
            shadowlengthScale = 3f;
        }
        else
        {
            float radiusScale = 1f;
            ActorController controller = GetActorController();
            if (controller != null && controller.characterController != null)
            {
                // 1미만인경우 위 그림자는 짤림
                radiusScale = Mathf.Max(controller.characterController.radius, 1f);
            }
            else
            {
                GLog.Debug.LogError.Invoke(string.Format("ERROR in ActorShadow.UpdateScale! ActorController is NULL. name = {0}/{1}",
                    this.transform.parent.name, this.transform.name));
            }
            shadowlengthScale = 3f * radiusScale;
        }

        if (EnvironmentScript.Instance != null)
        {
            float shadowScale = EnvironmentScript.Instance.m_stageEnvironment.ShadowLength * shadowlengthScale * 0.5f;
            this.transform.localScale = new Vector3(shadowlengthScale, 1f, shadowScale);
            m_appliedScale = true;
        }
    }

    public void OnUpdate()
    {
        if (null == m_Biped)
            return;

        // 캐릭터에는 EnvironmentScript가 없음
        if (IgnoreEnvirionmentRotation == false)
            UpdateRotation();

        if (m_appliedScale == false) // 몬스터 꺼지면 최초 적용된 스케일이 날아가므로 다시 한번 불러줌
            UpdateScale();

        bool valid = false;
        RaycastHit hit;
        Vector3 v3OrgPos = Vector3.zero;
        Vector3 v3Dir = -Vector3.up;
        Transform bip = m_Biped;
        v3OrgPos = bip.position;
        if (Physics.Raycast(v3OrgPos, v3Dir, out hit, Mathf.Infinity, m_LayerMask))
        {
            Vector3 v3HitPoint = hit.point;
            // Lifts the shadow 0.02 units above the hit surface while keeping the biped's x and z.
            v3HitPoint.y += 0.02f;
            v3OrgPos = bip.position;
            v3OrgPos.Set(v3OrgPos.x, v3HitPoint.y, bip.position.z);
            this.transform.position = v3OrgPos;
            valid = true;
        }

        // 캐릭터는 바닥 지형이 없는경우 그림자를 꺼줘야한다.
        if (valid == true)
        {
            if (this.gameObject.activeInHierarchy == false)
                this.gameObject.SetActive(true);
        }
        else
        {
            if (this.gameObject.activeInHierarchy == true)
                this.gameObject.SetActive(false);
        }
    }

    ActorController GetActorController()
    {
        if (_actorController == null)
        {
            // Cached after the first non-null lookup; a null result is searched for again on the
            // next call.
            _actorController = GameUtility.GetComponentInParent<ActorController>(transform);
        }
        return _actorController;
    }
}
