/*
 * Reads movement, run and pause input and moves a 2D rigidbody, using cast checks for collisions
 * and PlayerInit for speeds and bounds. While the player is in bed, any movement input takes them
 * out of bed instead of moving them. GameController's movement flag and a delay after entering bed
 * can suspend movement. It also mirrors a thought cloud with the character's facing and shows an
 * enemy sprite in it on request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController : PlayerInit
{
    public static PlayerController Instance;

    [SerializeField] private PlayerInput _input;
    [SerializeField] private Rigidbody2D _rig;
    [SerializeField] private Collider2D _collider;
    [SerializeField] private AnimationController _anim;
    [SerializeField] private ContactFilter2D movementFilter;
    [SerializeField] private float collisionOffset = 0.05f;
    /// <summary>
    /// Buffer reused by each Rigidbody2D.Cast.
    /// </summary>
    [SerializeField] private List<RaycastHit2D> castCollisions = new List<RaycastHit2D>();

    [SerializeField] private GameObject _cloud;
    [SerializeField] private SpriteRenderer _cloudEnemySprite;

    private float _movementDelay;
    public Collider2D Collider => _collider;
    public SpriteRenderer CloudEnemySprite => _cloudEnemySprite;
    private DefaultInputActions inputActions;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        PlayerScale();
    }

    #region Input

    private void OnEnable()
    {
        // A new action set is made on each enable and disabled again in OnDisable.
        inputActions = new DefaultInputActions();
        inputActions.Player.Enable();

        inputActions.Player.Pause.performed += Pause_performed;
    }

    private void OnDisable()
    {
        inputActions.Player.Pause.performed -= Pause_performed;
        inputActions.Player.Disable();
    }

    private void Pause_performed(InputAction.CallbackContext obj)
    {
        GameController.Instance.Pause();
    }

    #endregion


    private void Update()
    {
        if(GameController.Instance.MovementAvalable == false)
        {
            return;
        }

        // Counts down the delay set by UpdateMovementDelay before any input is read.
        if(_movementDelay > 0)
        {
            _movementDelay -= Time.deltaTime;
            return;
        }

        Movement();
        if(_cloud)
        {
            // Flips the cloud to match when the animator transform is mirrored.
            if(_anim.transform.localScale.x < 0)
            {
                _cloud.transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                _cloud.transform.localScale = Vector3.one;
            }
        }
    }

    private void Movement()
    {
        Vector2 movementVector = inputActions.Player.Movement.ReadValue<Vector2>();
        bool run = false;
        if (inputActions.Player.Run.ReadValue<float>() > 0) run = true;


        if (GameController.Instance.InBed)
        {
            if (movementVector != Vector2.zero)
            {
                GameController.Instance.RemovePlayerFromBed();
            }
            return;
        }

        // PlayerScale sizes the character by its height and is passed to the animator every frame.
        _anim.Movement(movementVector, PlayerScale(), run);

        if (movementVector != Vector2.zero)
        {
            // If the full direction is blocked, try the horizontal part, then the vertical part,
            // so the player slides along walls.
            if (!MovePlayer(movementVector, run))
            {
                if (!MovePlayer(new Vector2(movementVector.x, 0), run))
                {
                    MovePlayer(new Vector2(0, movementVector.y), run);
                }
            }
        }
       
    }

    public void UpdateMovementDelay(float delay)
    {
        _movementDelay = delay;
    }

    /// <summary>
    /// Moves only when the cast finds nothing within one step; the return value tells Movement
    /// whether to try its fallbacks.
    /// </summary>
    public bool MovePlayer(Vector2 direction, bool run)
    {
        // The cast distance uses the walk or run speed plus collisionOffset.
        int count = _rig.Cast(
            direction,
            movementFilter,
            castCollisions,
            (run ? _runSpeed : _speed) * Time.fixedDeltaTime + collisionOffset);
        if (count == 0)
        {
            float speed = _speed;
            if (run)
            {
                speed = _runSpeed;
            }
            // Step length scales with the animator's y scale. Example: speed 5, scale 0.8 and
            // fixedDeltaTime 0.02 give 0.08 units.
            var movement = direction * speed * _anim.transform.localScale.y * Time.fixedDeltaTime;
            // The target is clamped to the walkable rectangle.
            _rig.MovePosition(ConfiguireUltimatePosition(_rig.position + movement));
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Shows or hides the cloud; the sprite and scale apply only when showing.
    /// </summary>
    public void PlayerEnemyCloud(bool enable, Sprite sprite, float scale)
    {
        _cloud.SetActive(enable);
        if(enable)
        {
            _cloudEnemySprite.transform.localScale = Vector3.one * scale;
            _cloudEnemySprite.sprite = sprite;
        }
    }
}
