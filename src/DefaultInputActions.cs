using UnityEngine.InputSystem;

/// <summary>
/// The project's input actions, as Unity generates them from the input-actions asset: the Player
/// map with Movement (w a s d and the arrow keys), Run (left shift) and Pause (escape).
/// </summary>
public class DefaultInputActions
{
    private readonly InputActionMap m_Player;
    private readonly InputAction m_Player_Movement;
    private readonly InputAction m_Player_Run;
    private readonly InputAction m_Player_Pause;

    public DefaultInputActions()
    {
        m_Player = new InputActionMap("Player");
        m_Player_Movement = m_Player.AddAction("Movement", InputActionType.Value);
        m_Player_Movement.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w")
            .With("Down", "<Keyboard>/s")
            .With("Left", "<Keyboard>/a")
            .With("Right", "<Keyboard>/d");
        m_Player_Movement.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/upArrow")
            .With("Down", "<Keyboard>/downArrow")
            .With("Left", "<Keyboard>/leftArrow")
            .With("Right", "<Keyboard>/rightArrow");
        m_Player_Run = m_Player.AddAction("Run", InputActionType.Button, "<Keyboard>/leftShift");
        m_Player_Pause = m_Player.AddAction("Pause", InputActionType.Button, "<Keyboard>/escape");
    }

    public PlayerActions Player => new PlayerActions(this);

    public struct PlayerActions
    {
        private readonly DefaultInputActions m_Wrapper;

        public PlayerActions(DefaultInputActions wrapper) { m_Wrapper = wrapper; }

        public InputAction Movement => m_Wrapper.m_Player_Movement;
        public InputAction Run => m_Wrapper.m_Player_Run;
        public InputAction Pause => m_Wrapper.m_Player_Pause;

        public void Enable() { m_Wrapper.m_Player.Enable(); }
        public void Disable() { m_Wrapper.m_Player.Disable(); }
    }
}
