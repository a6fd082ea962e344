using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityStandardAssets._2D
{
    public class PlatformerCharacter2D : MonoBehaviour
    {
        [SerializeField] private float m_MaxSpeed = 10f;                    // The fastest the player can travel in the x axis.
        [SerializeField] private float m_JumpForce;                         // Amount of force added when the player jumps.
        [SerializeField] private float m_JumpTime;
        [SerializeField] private bool m_AirControl = false;                 // Whether or not a player can steer while jumping;
        [SerializeField] private LayerMask m_WhatIsGround;                  // A mask determining what is ground to the character
        [SerializeField] private AudioClip jump, die, dash;
        private bool dashed;

        private GameManager gManager;
        private bool _jump;
        private bool jumpNow;
        private float timer;
        private float variableJumpForce;
        private Transform m_GroundCheck;    // A position marking where to check if the player is grounded.
        const float k_GroundedRadius = 0.2f; // Radius of the overlap circle to determine if grounded
        private bool m_Grounded;            // Whether or not the player is grounded.
        private Transform m_CeilingCheck;   // A position marking where to check for ceilings
        const float k_CeilingRadius = 0.01f; // Radius of the overlap circle to determine if the player can stand up
        private Animator m_Anim;            // Reference to the player's animator component.
        private Rigidbody2D m_Rigidbody2D;
        private bool m_FacingRight = true;  // For determining which way the player is currently facing.

        private void Awake()
        {
            // Setting up references.
            m_GroundCheck = transform.Find("GroundCheck");
            m_CeilingCheck = transform.Find("CeilingCheck");
            m_Anim = GetComponent<Animator>();
            m_Rigidbody2D = GetComponent<Rigidbody2D>();
            gManager = FindObjectOfType<GameManager>();
        }


        private void Update()
        {
            // Key-down holds for one rendered frame, which may have no physics step, so a press is
            // kept until the next FixedUpdate uses it.
            if (!_jump)
            {
                _jump = Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Mouse0);
            }
        }

        private void FixedUpdate()
        {
            m_Grounded = false;

            // The player is grounded if a circlecast to the groundcheck position hits anything designated as ground
            // This can be done using layers instead but Sample Assets will not overwrite your project settings.

            if (gManager.GetCurrentGameState() == GameManager.GameState.Ended)
            {
                m_Grounded = true;
                m_Anim.SetBool("Ground", m_Grounded);
                _jump = false;
                return;
            }
            else if (gManager.GetCurrentGameState() == GameManager.GameState.Paused)
            {
                m_Grounded = true;
                m_Anim.SetBool("Ground", m_Grounded);
                _jump = false;
                return;
            }

            Collider2D[] colliders = Physics2D.OverlapCircleAll(m_GroundCheck.position, k_GroundedRadius, m_WhatIsGround);
            for (int i = 0; i < colliders.Length; i++)
            {
                // Ignores the player's own collider if it is on a ground layer.
                if (colliders[i].gameObject != gameObject)
                {
                    m_Grounded = true;
                    // Landing lets the player dash again.
                    dashed = false;
                }
                    
            }

            m_Anim.SetBool("Ground", m_Grounded);

            // Set the vertical(y) animation parameter
            m_Anim.SetFloat("vSpeed", m_Rigidbody2D.velocity.y);

            // Move the character            
            if (m_Grounded || m_AirControl)
            {
                // The Speed animator parameter is set to the absolute value of the horizontal input.
                m_Anim.SetFloat("Speed", Mathf.Abs(m_MaxSpeed));
            }

            //TimereferenceOnGround
            timer -= Time.deltaTime;

            // Dashing works only in the air, once per jump, and not within 0.05 s of takeoff.
            if (!m_Grounded && _jump && !dashed && timer < 0.0f)
            {
                GetComponent<AudioSource>().PlayOneShot(dash);
                // Freezing Y keeps the height steady for the dash; EndDash removes that freeze
                // after 1 s and keeps the body's other constraints.
                m_Rigidbody2D.constraints |= RigidbodyConstraints2D.FreezePositionY;
                m_Anim.SetBool("Dash", true);
                Invoke("EndDash", 1.0f);
                dashed = true;
            }

            // Checking the animator's Ground flag as well stops a second jump in the same step.
            if (m_Grounded && _jump && m_Anim.GetBool("Ground"))
            {
                GetComponent<AudioSource>().PlayOneShot(jump);
                // Check that player is actual on Ground

                m_Grounded = false;
                m_Anim.SetBool("Ground", false);
                timer = 0.05f;
                //Reset velocity
                m_Rigidbody2D.velocity = Vector2.zero;
                m_Rigidbody2D.AddForce(new Vector2(0f, m_JumpForce));

            }

            if (jumpNow)
            {
            }
            _jump = false;
        }

        private IEnumerator Jumping()
        {
            yield return null;
        }


        public void Move(bool crouch, bool jump)
        {
        }

        private void EndDash()
        {
            m_Anim.SetBool("Dash", false);
            m_Rigidbody2D.constraints &= ~RigidbodyConstraints2D.FreezePositionY;
        }
    }
}
