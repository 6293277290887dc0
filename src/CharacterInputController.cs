/*
 * Turns input into per-frame movement, look, jump, action and dismount state, then uses that state
 * to drive the character and swimming motors, the ridden mount and the animations. In the editor
 * the input comes from the keyboard and input axes; elsewhere it comes from EasyTouch joystick,
 * button and touch events, which write the same public fields between frames. Update reads and
 * dispatches the input through GetInput, Dismount and DoAction. FixedUpdate then consumes the
 * clamped direction to swim, or to move, jump and steer a mount. LateUpdate clears the one-frame
 * release flags moveUp and actionUp, and BlockInput zeroes the input whenever the game is not
 * controllable or the player is dead.
 */
using UnityEngine;

public class CharacterInputController : MonoBehaviour{
    private CharacterMotor movementMotor;
    /// <summary>
    /// Set in Start, so it refers to the most recently started instance.
    /// </summary>
    public static CharacterInputController me;
    private CharacterMotorSwimming swimmingMotor;

    /// <summary>
    /// Axis values from the previous editor frame, compared with the current ones to detect that
    /// movement has just stopped.
    /// </summary>
    private float moveXPrev;
    private float moveYPrev;

    /// <summary>
    /// Added to the joystick vector on the non-editor path, so the final axis is the sum of both
    /// sources.
    /// </summary>
    [HideInInspector]public float moveXButton;
    [HideInInspector]public float moveYButton;
    [HideInInspector]public float moveX;
    [HideInInspector]public float moveY;
    /// <summary>
    /// Steering input for the mounts, consumed by MoveRidable rather than by the motor direction.
    /// </summary>
    [HideInInspector]public float ridableMoveX;
    [HideInInspector]public float ridableMoveY;
    [HideInInspector]public bool jumpHold;
    [HideInInspector]public bool jumpPress;
    [HideInInspector]public bool actionHold;
    [HideInInspector]public bool actionDown;
    [HideInInspector]public bool actionUp;
    [HideInInspector]public bool moveHold;
    [HideInInspector]public bool moveDown;
    [HideInInspector]public bool moveUp;
    [HideInInspector]public bool dismountHold;
    [HideInInspector]public bool dismountDown;
    [HideInInspector]public bool dismountUp;
    private MouseLook mouseLook;

    /// <summary>
    /// Compared against the joystick vector after it is scaled by 1.75 in GetMoveInput.
    /// </summary>
    [HideInInspector] public float deadzone = 0.1f;
    private float ridableTurnSensitivityX = 50f;
    private float ridableTurnSensitivityY = 50f;

    private float sensitivity;
    public float speed;
    public bool fire;

    /// <summary>
    /// Finger indices that tie later touch events to the touch that started look, move or action;
    /// -1 means no finger is assigned yet.
    /// </summary>
    private int lookFinger = -1;
    private int moveFinger = -1;
    private int actionFinger = -1;
    private int jumpFinger = -1;

    private Vector2 moveInput = new Vector2();
    private Vector2 lookInput = new Vector2();
    private Vector3 direction;
    private bool canLook = false;

    private Animation animator;
    private PlayerManager Player;
    private GameManager Game;
    private EasyButton actionButton;
    private EasyButton alterActionButton;
    private EasyButton jumpButton;
    /// <summary>
    /// An inventory item is selected only when the touch starts and ends on the same item; -1 means
    /// the touch was on no item.
    /// </summary>
    private int tapDownSelectedInventoryItem = -1;
    private int tapUpSelectedInventoryItem = -1;

    private Vector3 dragonForward;
    private float jumpPressedTime = -100f;

    /// <summary>
    /// Animation clips and the Action, AlterAction and Jump objects are looked up by name, so they
    /// must exist when Start runs. Crack is placed on layer 1 so it plays over the base-layer
    /// clips.
    /// </summary>
    private void Start(){
        me = this;
        Player = PlayerManager.me;
        Game = GameManager.me;

        movementMotor = GetComponent<CharacterMotor>();
        swimmingMotor = GetComponent<CharacterMotorSwimming>();
        mouseLook = GetComponentInChildren<MouseLook>();
        animator = transform.Find("Character").GetComponent<Animation>();
        animator["Crack"].speed = 1.5f;
        animator["Crack"].layer = 1;
        animator["Crack"].weight = 1f;
        animator["Jump"].speed = 2;

        actionButton = GameObject.Find("Action").GetComponent<EasyButton>();
        alterActionButton = GameObject.Find("AlterAction").GetComponent<EasyButton>();
        jumpButton = GameObject.Find("Jump").GetComponent<EasyButton>();
        sensitivity = PlayerPrefs.GetFloat("Sensitivity", 1.7f);
    }

    /// <summary>
    /// Escape is handled even when the game is not controllable. A dead player keeps mouse look
    /// through BlockInput(true), while an uncontrollable game also zeroes look.
    /// </summary>
    private void Update(){
        if(Input.GetKeyDown(KeyCode.Escape))
            Game.DoEscapeActions();

        if(Game.IsControllable()){
            if(Player.IsAlive()){
                GetInput();
                Dismount();
                DoAction();
            }
            else
                BlockInput(true);
        }
        else
            BlockInput(false);
    }

    /// <summary>
    /// Being in water selects swimming; otherwise the character walks, jumps and steers any mount.
    /// Idle runs only when both axes are exactly zero.
    /// </summary>
    private void FixedUpdate(){
        if(Game.IsControllable() && Player.IsAlive()){
            if(swimmingMotor.IsInWater()){

                Swim();
            }
            else{
                Move();
                Jump();
                MoveRidable();

                if(moveX == 0 && moveY == 0)
                    Idle();
            }
        }
    }

    /// <summary>
    /// On the editor path, each Down flag and its Hold flag are exclusive in the frame of the
    /// press, and Hold takes over from the next frame. moveUp becomes true when one axis was
    /// non-zero last frame and both are now near zero; for example moveXPrev 0.8 with moveX and
    /// moveY at 0 sets it. LateUpdate clears it again.
    /// </summary>
    private void GetInput(){
    if(Application.isEditor){
            moveX = Input.GetAxis("Horizontal");
            moveY = Input.GetAxis("Vertical");
            ridableMoveX = Input.GetAxis("Horizontal");
            ridableMoveY = Input.GetAxis("Vertical");

            jumpPress = Input.GetKeyDown(KeyCode.Space);
            jumpHold = !jumpPress && Input.GetKey(KeyCode.Space);

            actionDown = Input.GetKeyDown(KeyCode.E);
            actionHold = !actionDown && Input.GetKey(KeyCode.E);
            actionUp = Input.GetKeyUp(KeyCode.E);
            
            dismountDown = Input.GetKeyDown(KeyCode.R);
            dismountHold = !dismountDown && Input.GetKey(KeyCode.R);
            dismountUp = Input.GetKeyUp(KeyCode.R);        

            if((!moveXPrev.AlmostEquals(0.0f, 0.001f) && moveX.AlmostEquals(0.0f, 0.001f) && moveY.AlmostEquals(0.0f, 0.001f))
                ||  (!moveYPrev.AlmostEquals(0.0f, 0.001f) && moveY.AlmostEquals(0.0f, 0.001f) && moveX.AlmostEquals(0.0f, 0.001f))
               ) moveUp = true;
            
            moveXPrev = moveX;
            moveYPrev = moveY;
        }
        else{
            moveX = moveXButton + moveInput.x;
            moveY = moveYButton + moveInput.y;  

            // While riding a dragon or horse, forward input is replaced by moveX = 1 and moveY =
            // 0, so Move computes a speed of 2 (4 on a horse). The stick then only steers, through
            // ridableMoveX and ridableMoveY.
            if(Player.isRidingDragon || Player.isRidingHorse){
                moveY = 0;
                moveX = 1;
                ridableMoveX = moveXButton + moveInput.x;
                ridableMoveY = moveYButton + moveInput.y;
            }else if(Player.isRidingGiant){
                ridableMoveX = moveXButton + moveInput.x;
                ridableMoveY = moveYButton + moveInput.y;
            }
        }
        mouseLook.lookX = lookInput.x;
        mouseLook.lookY = lookInput.y;

        // The direction is limited to length 1; for example (1, 0, 1) becomes about (0.707, 0,
        // 0.707).
        direction = new Vector3(moveX, 0, moveY);
        direction = Vector3.ClampMagnitude(direction, 1);

        // fire is cleared on every input frame, and DoAction sets it again only while action is
        // held.
        fire = false;
    }

    /// <summary>
    /// Each flag that is set sends its own state to the player, so more than one state can be sent
    /// in one frame.
    /// </summary>
    private void DoAction(){
    if(actionHold){
            fire = true;
            Player.DoAction(ActionButtonState.Hold);
        }
        if(actionDown)
            Player.DoAction(ActionButtonState.Down);
        if(actionUp)
            Player.DoAction(ActionButtonState.Up);
    }

    private void Idle(){
    // Plays idle only on the frame the movement is released and only when the action is not held,
    // instead of on every still frame.
    if(moveUp && !actionHold){
            Player.Animate(PlayerState.Idle, "Idle");
            if(Player.isRidingHorse)
                Player.ridingHorseManager.Animate(HorseState.Idle, "Idle");
        }
    }

    private void Jump(){
    if(jumpPress)
            jumpPressedTime = Time.time;

        if(jumpHold)
            jumpPressedTime = -100f;

        // The motor's jump input follows the held state only; jumpPress does not reach the motor.
        movementMotor.inputJump = jumpHold;
        movementMotor.holdingInputJump = jumpHold;

        // Outside the Jump state, holding jump starts the jump clip. Inside it, the player or
        // horse returns to Idle once the motor reports it can jump again.
        if(!Player.IsState(PlayerState.Jump)){
        if(jumpHold){
                if(Player.isRidingHorse)
                    Player.ridingHorseManager.Animate(HorseState.Jump, "Jump", true);
                else
                    Player.Animate(PlayerState.Jump, "Jump", false);
            }
        }
        else
        if(movementMotor.CanJump()){
                if(Player.isRidingHorse)
                    Player.ridingHorseManager.Animate(HorseState.Idle, "Idle");
                else
                    Player.Animate(PlayerState.Idle, "Idle");
            }
    }
    
    private void Move(){
    // Does nothing while the player's motor is disabled. Otherwise it enables the walking motor
    // and disables the swimming motor.
    if(! Player.characterMotorDisabled){
            swimmingMotor.enabled = false;
            movementMotor.enabled = true;

            if(InventoryManager.me.selectedItem != SelectableItem.SiegeWeapon){
                if(movementMotor.IsGrounded() && direction.magnitude != 0){
                    if(! Player.isRidingHorse && !Player.isRidingDragon && !Player.isRidingGiant) Player.Animate(PlayerState.Run, "Run");

                    // For any non-zero direction, normalized.magnitude is 1, so speed is z*3. When
                    // sideways input dominates, x*2 is used instead; for example, direction (0.6,
                    // 0, 0.2) gives 0.6, which is below 1.2, so speed becomes 1.2. The sign is
                    // kept, so backward or leftward input gives a negative speed.
                    speed = direction.z*direction.normalized.magnitude*3;

                    if(Mathf.Abs(speed) < Mathf.Abs(direction.x)*2)
                        speed = direction.x*2;

                    if(Player.isRidingHorse)
                        speed *= 2;

                    Player.SetAnimSpeed("Run", speed);
                }
                else{
                    speed = 0;
                    Player.Animate(PlayerState.Idle, "Idle");
                }

                // Horse and dragon always push along the mount's forward direction at full
                // strength. The giant pushes along its forward direction scaled by half of z. On
                // foot, the local direction is converted to world space through this transform.
                if(Player.isRidingHorse)
                    movementMotor.inputMoveDirection = PlayerManager.me.ridingHorseManager.transform.forward;
                else if(Player.isRidingGiant)
                    movementMotor.inputMoveDirection = PlayerManager.me.ridingGiantManager.transform.forward * direction.z / 2;
                else if(Player.isRidingDragon)
                    movementMotor.inputMoveDirection = PlayerManager.me.ridingDragonManager.transform.forward;
                else
                    movementMotor.inputMoveDirection = transform.TransformDirection(direction);

                if(movementMotor.IsGrounded() && Player.isRidingHorse)
                    Player.ridingHorseManager.Animate(HorseState.Run, "Run");

                if(movementMotor.IsGrounded() && Player.isRidingGiant)
                    if(speed != 0){
                        Player.ridingGiantManager.Animate(GiantState.Walk, "Walk");
                        // For example, full forward input gives speed 3, so the Walk clip plays at
                        // 0.75.
                        Player.ridingGiantManager.SetAnimSpeed("Walk", speed / 4);} 
                    else
                        Player.ridingGiantManager.Animate(GiantState.Idle, "Idle");
            }
            else{
                // With the siege weapon selected, the stick aims the weapon instead of moving the
                // character.
                Player.RotateSiegeWeaponYaw(moveX);
                Player.RotateSiegeWeaponPitch(moveY);
            }
        }
    }

    private void Swim(){
    if(! Player.characterMotorDisabled){
            swimmingMotor.enabled = true;
            movementMotor.enabled = false;

            // Holding jump makes the swimmer rise.
            swimmingMotor.inputEmersion = jumpHold;
            swimmingMotor.inputMoveDirection = transform.TransformDirection(direction);

            Player.Animate(PlayerState.Swim, "Swim");

            speed = direction.z;

            // The swim clip speed has a minimum magnitude of 0.4 before scaling by 1.5. z = 0.1
            // gives 0.6, and z = -1 gives -1.5. Mathf.Sign(0) is 1, so no input also gives 0.6.
            if(Mathf.Abs(speed) < 0.4f)
                speed = 0.4f * Mathf.Sign(speed);
            speed *= 1.5f;

            Player.SetAnimSpeed("Swim", speed);
        }
    }

    private void Dismount(){
    // Dismounting acts on release. The flags are cleared after each dismount so that the later
    // checks in the same call cannot trigger a second dismount.
    if(dismountUp && Player.isRidingHorse){
            Player.DismountHorse();

            dismountHold = false;
            dismountDown = false;
            dismountUp = false;
        }
        if(dismountUp && Player.isRidingDragon){
            Player.DismountDragon();

            dismountHold = false;
            dismountDown = false;
            dismountUp = false;
        }
        if(dismountUp && Player.isRidingGiant){
            Player.DismountGiant();

            dismountHold = false;
            dismountDown = false;
            dismountUp = false;
        }
        if(dismountUp && Player.isRidingSiegeWeapon){
            Player.DismountSiegeWeapon();

            dismountHold = false;
            dismountDown = false;
            dismountUp = false;
        }
    }

    private void MoveRidable()
    {
        if(Player.isRidingHorse){
            // Yaw is in degrees about the world up axis. Full stick at a 0.02 s step turns 1
            // degree, and the same amount is added to horseRotationX so the camera turns with the
            // mount.
            Player.ridingHorseManager.transform.RotateAround(Player.ridingHorseManager.transform.position, Vector3.up, ridableMoveX*Time.deltaTime*ridableTurnSensitivityX);
            mouseLook.horseRotationX += ridableMoveX*Time.deltaTime*ridableTurnSensitivityX;
        }
        else if(Player.isRidingDragon){
            // The forward direction is sampled before rotating and is later flattened to form the
            // level target. The yaw factor is 0.75 when the nose points down by more than 0.2 in
            // y, and 0.25 otherwise. Roll follows ridableMoveX.
            dragonForward = Player.ridingDragonManager.transform.forward.normalized;
            float s = Mathf.Sign(Player.ridingDragonManager.transform.forward.y + 0.2f);
            Player.ridingDragonManager.transform.Rotate(-ridableMoveY*Time.deltaTime*ridableTurnSensitivityY, ridableMoveX*Time.deltaTime*ridableTurnSensitivityX*2f*((s<0f)?(0.75f):(0.25f)), -ridableMoveX*Time.deltaTime*ridableTurnSensitivityX*2f, Space.Self);
            dragonForward.y = 0;
            // The dragon is slerped toward the level heading at a rate of deltaTime*2, which pulls
            // pitch and roll back toward horizontal each step.
            Player.ridingDragonManager.transform.rotation = Quaternion.Slerp(Player.ridingDragonManager.transform.rotation, Quaternion.LookRotation(dragonForward), Time.deltaTime*2f);
        }
        else if(Player.isRidingGiant)
        {
            Player.ridingGiantManager.transform.RotateAround(Player.ridingGiantManager.transform.position, Vector3.up, ridableMoveX*Time.deltaTime*ridableTurnSensitivityX);
            mouseLook.horseRotationX += ridableMoveX*Time.deltaTime*ridableTurnSensitivityX;
        }
    }

    /// <summary>
    /// Returns a signed angle about world Y. For a = (0, 0, 1) and b = (1, 0, 0), the cross product
    /// has y = 1, so the result is +90. Parallel vectors give 0.
    /// </summary>
    public float Angle(Vector3 a, Vector3 b)
    {
        return Vector3.Angle(a,b) * Mathf.Sign(Vector3.Cross(a, b).y);
    }

    /// <summary>
    /// Runs after all Update calls, so the release flags stay set for a single frame.
    /// </summary>
    private void LateUpdate(){
        moveUp = false;
        actionUp = false;
    }

    /// <summary>
    /// Clears movement, jump and action input and disables the walking motor. The release flags,
    /// the dismount flags and the finger assignments are left unchanged.
    /// </summary>
    private void BlockInput(bool isMouseLookEnabled){
        moveX = 0;
        moveY = 0;
        moveInput = Vector3.zero;

        movementMotor.enabled = false;

        jumpPress = false;
        jumpHold = false;

        actionDown = false;
        actionHold = false;
        fire = false;

        if(isMouseLookEnabled){
            mouseLook.lookX = lookInput.x;
            mouseLook.lookY = lookInput.y;
        }
        else{
            mouseLook.lookX = 0;
            mouseLook.lookY = 0;
        }
    }

    #region EasyTouch
    #region Controls

    /// <summary>
    /// EasyTouch's TouchStart maps to On_TouchDown, and its continuous TouchDown maps to On_Touch.
    /// </summary>
    private void OnEnable(){
        EasyJoystick.On_JoystickMoveStart += On_JoystickMoveStart;
        EasyJoystick.On_JoystickMove += On_JoystickMove;
        EasyJoystick.On_JoystickMoveEnd += On_JoystickMoveEnd;

        EasyButton.On_ButtonDown += On_ButtonDown;
        EasyButton.On_ButtonPress += On_Button;
        EasyButton.On_ButtonUp += On_ButtonUp;

        EasyTouch.On_TouchUp += On_TouchUp;
        EasyTouch.On_TouchStart += On_TouchDown;
        EasyTouch.On_TouchDown += On_Touch;
    }

    private void OnDisable(){
        EasyJoystick.On_JoystickMoveStart -= On_JoystickMoveStart;
        EasyJoystick.On_JoystickMove -= On_JoystickMove;
        EasyJoystick.On_JoystickMoveEnd -= On_JoystickMoveEnd;

        EasyButton.On_ButtonDown -= On_ButtonDown;
        EasyButton.On_ButtonPress -= On_Button;
        EasyButton.On_ButtonUp -= On_ButtonUp;

        EasyTouch.On_TouchUp -= On_TouchUp;
        EasyTouch.On_TouchStart -= On_TouchDown;
        EasyTouch.On_TouchDown -= On_Touch;
    }

    /// <summary>
    /// Unsubscribing again after OnDisable is harmless, because removing a handler that is not
    /// attached leaves a C# event unchanged.
    /// </summary>
    private void OnDestroy(){
        EasyJoystick.On_JoystickMoveStart -= On_JoystickMoveStart;
        EasyJoystick.On_JoystickMove -= On_JoystickMove;
        EasyJoystick.On_JoystickMoveEnd -= On_JoystickMoveEnd;

        EasyButton.On_ButtonDown -= On_ButtonDown;
        EasyButton.On_ButtonPress -= On_Button;
        EasyButton.On_ButtonUp -= On_ButtonUp;

        EasyTouch.On_TouchUp -= On_TouchUp;
        EasyTouch.On_TouchStart -= On_TouchDown;
        EasyTouch.On_TouchDown -= On_Touch;
    }

    /// <summary>
    /// All three joystick phases feed the same method, so moveInput holds whatever axis was last
    /// reported. Only the joystick named Move is used.
    /// </summary>
    private void On_JoystickMoveEnd(MovingJoystick move){
        if(move.joystickName == "Move")
            GetMoveInput(move);
    }

    private void On_JoystickMove(MovingJoystick move){
        if(move.joystickName == "Move")
            GetMoveInput(move);
    }

    private void On_JoystickMoveStart(MovingJoystick move){
        if(move.joystickName == "Move")
            GetMoveInput(move);
    }

    /// <summary>
    /// Quit is treated as jump, and Fire and AlterAction are treated as Action. The finger is
    /// stored so that On_TouchUp can end the action.
    /// </summary>
    private void On_ButtonDown(string buttonName, int fingerIndex){
        if(buttonName == "Jump" || buttonName == "Quit"){
            jumpHold = false;
            jumpPress = true;
        }
        if(buttonName == "Action" || buttonName == "Fire" || buttonName == "AlterAction"){
            actionHold = false;
            actionDown = true;
            actionUp = false;
            actionFinger = fingerIndex;
        }
        if(buttonName == "Dismount"){
            dismountHold = false;
            dismountDown = true;
            dismountUp = false;
        }
        
    }

    /// <summary>
    /// Raised repeatedly while a button is held. The directional buttons aim the siege weapon by ±1
    /// per event, directly and outside the motor path.
    /// </summary>
    private void On_Button(string buttonName, int fingerIndex){
        if(buttonName == "Jump" || buttonName == "Quit"){
            jumpHold = true;
            jumpPress = false;
        }
        if(buttonName == "Action" || buttonName == "Fire" || buttonName == "AlterAction"){
            actionHold = true;
            actionDown = false;
            actionUp = false;
        }
        if(buttonName == "Up")
            Player.RotateSiegeWeaponPitch(1f);
        if(buttonName == "Down")
            Player.RotateSiegeWeaponPitch(-1f);
        if(buttonName == "Right")
            Player.RotateSiegeWeaponYaw(1f);
        if(buttonName == "Left")
            Player.RotateSiegeWeaponYaw(-1f);

        if(buttonName == "Dismount"){
            dismountHold = true;
            dismountDown = false;
            dismountUp = false;
        }
    }

    private void On_ButtonUp(string buttonName, int fingerIndex){
        if(buttonName == "Jump" || buttonName == "Quit"){
            jumpHold = false;
            jumpPress = false;
        }
        if(buttonName == "Action" || buttonName == "Fire" || buttonName == "AlterAction"){
            actionHold = false;
            actionDown = false;
            actionUp = true;
        }
        if(buttonName == "Dismount"){
            dismountHold = false;
            dismountDown = false;
            dismountUp = true;
        }
    }

    /// <summary>
    /// Lifting the stored action finger ends an active action. Lifting the look finger also stops
    /// looking and clears action and jump.
    /// </summary>
    private void On_TouchUp(Gesture g){
        if(actionDown || actionHold){
            if(g.fingerIndex == actionFinger){
                actionUp = true;
            }
        }
        if(canLook && g.fingerIndex == lookFinger){
            lookInput = Vector2.zero;
            canLook = false;

            actionHold = false;
            actionDown = false;
            jumpHold = false;
            jumpPress = false;
        }

        if(g.fingerIndex == moveFinger){
            moveDown = false;
            moveHold = false;
            moveUp = true;
        }

        tapUpSelectedInventoryItem = InventoryManager.me.IsTapInItemRect(g.position);
        // Selection needs a touch that starts and ends on the same item, with the player out of
        // water and not riding a dragon, horse or giant.
        if( tapDownSelectedInventoryItem != -1
            && tapDownSelectedInventoryItem == tapUpSelectedInventoryItem
            && !PlayerManager.me.characterMotorSwimming.IsInWater()
            && !PlayerManager.me.isRidingDragon
            && !PlayerManager.me.isRidingHorse
            && !PlayerManager.me.isRidingGiant
            )
            InventoryManager.me.SelectItem(tapUpSelectedInventoryItem);
    }

    private void On_TouchDown(Gesture g){
        // The right half of the screen starts looking and the left half starts moving.
        if(g.IsInRect(new Rect(Screen.width/2, 0, Screen.width/2, Screen.height), true)){
            canLook = true;
            lookFinger = g.fingerIndex;
        }
        
        if(g.IsInRect(new Rect(0, 0, Screen.width/2, Screen.height), true)){
            moveFinger = g.fingerIndex;
            moveDown = true;
            moveHold = false;
            moveUp = false;
        }

        tapDownSelectedInventoryItem = InventoryManager.me.IsTapInItemRect(g.position);
    }

    private void On_Touch(Gesture g){
        if(canLook){
            if(canLook){                
                if(g.fingerIndex == lookFinger){
                    // The drag is scaled by 3 over the screen size, then by
                    // deltaTime*7000*sensitivity. For example, a 10 px drag on a 1080 px wide
                    // screen at 0.016 s with sensitivity 1.7 gives about 5.29. Touches from other
                    // fingers leave lookInput unchanged.
                    lookInput = Vector3.Scale(g.deltaPosition, new Vector3(3f/Screen.width, 3f/Screen.height, 1)) * Time.deltaTime * 7000f * sensitivity;
                }
            }
            else
                lookInput = Vector2.zero;
        }
        else
            lookInput = Vector2.zero;
        
        if(g.fingerIndex == moveFinger){
            moveDown = false;
            moveHold = true;
            moveUp = false;
        }
    }

    private void GetMoveInput(MovingJoystick move){
        // The axis is scaled by 1.75 before the deadzone check. An axis of 0.05 becomes 0.0875 and
        // is zeroed, while 0.06 becomes 0.105 and is kept. From an axis of about 0.57, the later
        // clamp in GetInput saturates the direction.
        moveInput = move.joystickAxis * 1.75f;

        if(moveInput.magnitude < deadzone)
            moveInput = Vector2.zero;
    }

    #endregion

    /// <summary>
    /// Clears the touch-derived flags and look input. moveInput, the dismount flags and the finger
    /// indices are not reset.
    /// </summary>
    public void ReleaseButtons(){
        moveDown = false;
        moveHold = false;
        moveUp = false;

        canLook = false;

        actionHold = false;
        actionDown = false;
        actionUp = false;

        jumpHold = false;
        jumpPress = false;

        lookInput = Vector3.zero;
    }
    #endregion
}
