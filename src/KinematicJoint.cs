/*
 * Tracks one skeleton joint of the recognized player, smoothing its position, velocity and
 * acceleration through three KalmanFilter instances and keeping windowed averages of them for
 * display. While the component is enabled, MultiSourceFrameUpdate is attached to the inherited
 * multi-source reader. Each frame event finds the player's body through PlayerRecognizer's static
 * index and body manager, copies this joint from it, then runs TrackAndUpdate and
 * UpdateDisplayValues. Position must update before velocity, and velocity before acceleration,
 * because each stage reads the Old and Current values that the stage before it has just written. A
 * joint whose tracking state is NotTracked leaves every value unchanged.
 */
using System;
using UnityEngine;
using Windows.Kinect;

public class KinematicJoint : KinematicsObjects
{
    /// <summary>
    /// Selects which entry of body.Joints is copied into Joint on each frame event.
    /// </summary>
    public JointType JointType;
    /// <summary>
    /// Set once by RegisterInitialPosition. An X of exactly 0 on both this and CurrentPosition is
    /// taken to mean the joint has not been seen yet.
    /// </summary>
    public Windows.Kinect.CameraSpacePoint InitialPosition { get; set; }
    /// <summary>
    /// The Old values hold the value from one update earlier, and each derivative is taken from an
    /// Old/Current pair.
    /// </summary>
    public Windows.Kinect.CameraSpacePoint OldPosition { get; set; }
    public Windows.Kinect.CameraSpacePoint CurrentPosition { get; set; }
    public Windows.Kinect.CameraSpacePoint OldVelocity { get; set; }
    public Windows.Kinect.CameraSpacePoint CurrentVelocity { get; set; }
    public Windows.Kinect.CameraSpacePoint OldAcceleration { get; set; }
    public Windows.Kinect.CameraSpacePoint CurrentAcceleration { get; set; }
    /// <summary>
    /// Latest copy of the joint from the player's body. JointIsLost reads its tracking state, and
    /// the position methods read its raw position. Unity does not serialize it.
    /// </summary>
    [System.NonSerialized]
    public Joint Joint;
    /// <summary>
    /// Multiplies CurrentVelocity to give the momentum sample in UpdateDisplayedMomentum.
    /// </summary>
    public float Mass;
    /// <summary>
    /// Time.time of the last processed frame event. Time.time does not change within one Unity
    /// frame, so further events in that frame are ignored.
    /// </summary>
    private float lastUpdate;
    [System.NonSerialized]
    public int positionFramecount;
    [System.NonSerialized]
    public int velocityFramecount;
    [System.NonSerialized]
    public int accelerationFramecount;
    [System.NonSerialized]
    public int momentumFramecount;
    /// <summary>
    /// Used by calculateDerivative to turn a per-update difference into a per-second rate, assuming
    /// this many updates a second.
    /// </summary>
    public float FPS = 30f;
    /// <summary>
    /// Window lengths in samples. A PositionUpdateRate of 10 refreshes DisplayedPosition once every
    /// 10 processed frame events, and a rate of 0 makes the modulo throw DivideByZeroException.
    /// </summary>
    public int PositionUpdateRate = 10;
    public int VelocityUpdateRate = 4;
    public int AccelerationUpdateRate = 8;
    public int MomentumUpdateRate = 4;
    /// <summary>
    /// These Q/R values are copied into a filter only when it is reset or seeded. Changing them
    /// later through the setDefault methods has no effect on a filter until that next reset or
    /// seeding.
    /// </summary>
    public double PositionPredictionUncertainty = 0.15;
    public double PositionSensorUncertainty = 0.1;
    public double VelocityPredictionUncertainty = 0.2;
    public double VelocitySensorUncertainty = 0.05;
    public double AccelerationPredictionUncertainty = 0.1;
    public double AccelerationSensorUncertainty = 0.05;

    /// <summary>
    /// The Previous properties are aliases that read and write the matching Old property.
    /// </summary>
    public Windows.Kinect.CameraSpacePoint PreviousPosition {
        get {
            return OldPosition;
        }
        set {
            OldPosition = value;
        }
    }
    public Windows.Kinect.CameraSpacePoint PreviousVelocity {
        get {
            return OldVelocity;
        }
        set {
            OldVelocity = value;
        }
    }
    public Windows.Kinect.CameraSpacePoint PreviousAcceleration {
        get {
            return OldAcceleration;
        }
        set {
            OldAcceleration = value;
        }
    }
    /// <summary>
    /// The Averaged values are running means of the window in progress. The Displayed values hold
    /// the mean of the last completed window.
    /// </summary>
    public Windows.Kinect.CameraSpacePoint AveragedPosition { get; set; }
    public Windows.Kinect.CameraSpacePoint AveragedVelocity { get; set; }
    public Windows.Kinect.CameraSpacePoint AveragedAcceleration { get; set; }
    public Windows.Kinect.CameraSpacePoint AveragedMomentum { get; set; }
    public Windows.Kinect.CameraSpacePoint AveragedForce { get; set; }
    public Windows.Kinect.CameraSpacePoint DisplayedPosition { get; set; }
    public Windows.Kinect.CameraSpacePoint DisplayedVelocity { get; set; }
    public Windows.Kinect.CameraSpacePoint DisplayedAcceleration { get; set; }
    public Windows.Kinect.CameraSpacePoint DisplayedMomentum { get; set; }
    public Windows.Kinect.CameraSpacePoint DisplayedForce { get; set; }
    public KalmanFilter KalmanP { get; set; }
    public KalmanFilter KalmanV { get; set; }
    public KalmanFilter KalmanA { get; set; }

    /// <summary>
    /// Starts with an empty Joint and fresh filters, so the tracking methods find non-null filters
    /// before any frame arrives.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        Joint = new Joint();
        resetKalmanFilters();
    }

    /// <summary>
    /// Takes the joint type from the joint it is given and replaces any existing filter state with
    /// new filters built from the current uncertainty fields.
    /// </summary>
    public void ConstructJoint(Joint joint)
    {
        JointType = joint.JointType;
        Joint = joint;
        resetKalmanFilters();
    }

    /// <summary>
    /// Joint stays empty until the first frame event copies the real joint from the body.
    /// </summary>
    public void ConstructJoint(JointType jointType)
    {
        JointType = jointType;
        Joint = new Joint();
        resetKalmanFilters();
    }

    /// <summary>
    /// The supplied filters are used as they are. They are not reset, and the uncertainty fields
    /// reach them only when a tracking method seeds them.
    /// </summary>
    public void ConstructJoint(Joint joint, KalmanFilter kalmanP, KalmanFilter kalmanV, KalmanFilter kalmanA)
    {
        JointType = joint.JointType;
        Joint = joint;
        KalmanP = kalmanP;
        KalmanV = kalmanV;
        KalmanA = kalmanA;
    }

    public void ConstructJoint(JointType jointType, KalmanFilter kalmanP, KalmanFilter kalmanV, KalmanFilter kalmanA)
    {
        JointType = jointType;
        Joint = new Joint();
        KalmanP = kalmanP;
        KalmanV = kalmanV;
        KalmanA = kalmanA;
    }

    public KalmanFilter getPositionFilter() { return KalmanP; }
    public KalmanFilter getVelocityFilter() { return KalmanV; }
    public KalmanFilter getAccelerationFilter() { return KalmanA; }
    /// <summary>
    /// The "default" getters and setters work on the same uncertainty fields that the reset and
    /// seeding methods copy into the filters.
    /// </summary>
    public double getDefaultQPosition() { return PositionPredictionUncertainty; }
    public double getDefaultRPosition() { return PositionSensorUncertainty; }
    public double getDefaultQVelocity() { return VelocityPredictionUncertainty; }
    public double getDefaultRVelocity() { return VelocitySensorUncertainty; }
    public double getDefaultQAcceleration() { return AccelerationPredictionUncertainty; }
    public double getDefaultRAcceleration() { return AccelerationSensorUncertainty; }

    public void SetJointType(JointType joint) { JointType = joint; }

    public void SetMass(float mass) { Mass = mass; }

    public void setPositionFilter(KalmanFilter kalmanFilter) { KalmanP = kalmanFilter; }
    public void setVelocityFilter(KalmanFilter kalmanFilter) { KalmanV = kalmanFilter; }
    public void setAccelerationFilter(KalmanFilter kalmanFilter) { KalmanA = kalmanFilter; }

    public void setDefaultQPosition(double num) { PositionPredictionUncertainty = num; }
    public void setDefaultRPosition(double num) { PositionSensorUncertainty = num; }
    public void setDefaultQVelocity(double num) { VelocityPredictionUncertainty = num; }
    public void setDefaultRVelocity(double num) { VelocitySensorUncertainty = num; }
    public void setDefaultQAcceleration(double num) { AccelerationPredictionUncertainty = num; }
    public void setDefaultRAcceleration(double num) { AccelerationSensorUncertainty = num; }
    public void setDefaultQAll(double num) { setDefaultQPosition(num); setDefaultQVelocity(num); setDefaultQAcceleration(num); }
    public void setDefaultRAll(double num) { setDefaultRPosition(num); setDefaultRVelocity(num); setDefaultRAcceleration(num); }
    /// <summary>
    /// These setters write the point directly, bypassing the filters and the Old/Current shift that
    /// UpdatePosition performs.
    /// </summary>
    public void setInitialPosition(float x, float y, float z) { InitialPosition = CSPMethods.create(x, y, z); }
    public void setPreviousPosition(float x, float y, float z) { OldPosition = CSPMethods.create(x, y, z); }
    public void setCurrentPosition(float x, float y, float z) { CurrentPosition = CSPMethods.create(x, y, z); }
    public void setPreviousVelocity(float x, float y, float z) { OldVelocity = CSPMethods.create(x, y, z); }
    public void setCurrentVelocity(float x, float y, float z) { CurrentVelocity = CSPMethods.create(x, y, z); }
    public void setPreviousAcceleration(float x, float y, float z) { OldAcceleration = CSPMethods.create(x, y, z); }
    public void setCurrentAcceleration(float x, float y, float z) { CurrentAcceleration = CSPMethods.create(x, y, z); }
    public void setInitialPosition(double x, double y, double z) { InitialPosition = CSPMethods.create(x, y, z); }
    public void setPreviousPosition(double x, double y, double z) { OldPosition = CSPMethods.create(x, y, z); }
    public void setCurrentPosition(double x, double y, double z) { CurrentPosition = CSPMethods.create(x, y, z); }
    public void setPreviousVelocity(double x, double y, double z) { OldVelocity = CSPMethods.create(x, y, z); }
    public void setCurrentVelocity(double x, double y, double z) { CurrentVelocity = CSPMethods.create(x, y, z); }
    public void setPreviousAcceleration(double x, double y, double z) { OldAcceleration = CSPMethods.create(x, y, z); }
    public void setCurrentAcceleration(double x, double y, double z) { CurrentAcceleration = CSPMethods.create(x, y, z); }

    public void resetKalmanFilters()
    {
        resetPositionFilter();
        resetVelocityFilter();
        resetAccelerationFilter();
    }

    public void resetPositionFilter()
    {
        // Replaces the filter object, so every reference previously returned by getPositionFilter
        // stops following this joint.
        KalmanP = new KalmanFilter();
        KalmanP.setQ(PositionPredictionUncertainty);
        KalmanP.setR(PositionSensorUncertainty);
        // A Z of -1 is the marker TrackAndUpdatePosition reads as "position filter not yet
        // seeded". Only the position filter is given this marker.
        KalmanP.setZ(-1);
    }

    public void resetVelocityFilter()
    {
        KalmanV = new KalmanFilter();
        KalmanV.setQ(VelocityPredictionUncertainty);
        // No Z is set here. TrackAndUpdateVelocity treats a Z of 0 as the unseeded state.
        KalmanV.setR(VelocitySensorUncertainty);
    }

    public void resetAccelerationFilter()
    {
        KalmanA = new KalmanFilter();
        KalmanA.setQ(AccelerationPredictionUncertainty);
        KalmanA.setR(AccelerationSensorUncertainty);
    }

    // Update Methods
    public void TrackAndUpdate()
    {
        if(JointIsLost()) { return; }
        // The order is required: velocity differentiates the positions written just before it, and
        // acceleration differentiates those velocities.
        TrackAndUpdatePosition();
        TrackAndUpdateVelocity();
        TrackAndUpdateAcceleration();
    }

    public void TrackAndUpdatePosition()
    {
        if (JointIsLost()) { return; }
        // First sighting: if the first raw X is 0.31, InitialPosition and CurrentPosition both
        // become 0.31 unfiltered, and OldPosition is left as it was.
        if (InitialPosition.X == 0 && CurrentPosition.X == 0) { RegisterInitialPosition(); }
        else
        {
            // After a reset the marker is -1, so the filter is first seeded from the last
            // CurrentPosition and then filters the new sample.
            if (KalmanP.getZ() != -1) { UpdatePosition(); }
            else
            {
                InitializeKalmanP();
                UpdatePosition();
            }
        }
    }

    private void UpdatePosition()
    {
        if (JointIsLost()) { return; }
        Windows.Kinect.CameraSpacePoint updatePoint = Joint.Position;
        updatePoint = KalmanP.FilterAndUpdate(updatePoint);
        // Current must move into Old before it is overwritten, because TrackAndUpdateVelocity
        // differentiates this pair.
        OldPosition = CurrentPosition;
        CurrentPosition = updatePoint;
    }

    // Adds a new position to the position "queue"
    //      and initializes the Kalman Filter and
    //      Initial Position
    //  For use primarily when joint is first tracked
    private void RegisterInitialPosition()
    {
        if (JointIsLost()) { return; }
        Windows.Kinect.CameraSpacePoint initialPoint = Joint.Position;
        InitialPosition = initialPoint;
        CurrentPosition = initialPoint;
        InitializeKalmanP();
    }

    private void InitializeKalmanP()
    {
        // Seeding also reapplies the current Q/R fields, so values changed since the last reset
        // take effect here.
        KalmanP.setWithCameraSpacePoint(CurrentPosition);
        KalmanP.setQ(PositionPredictionUncertainty);
        KalmanP.setR(PositionSensorUncertainty);
    }

    public void TrackAndUpdateVelocity()
    {
        if (JointIsLost()) { return; }
        // Velocity is skipped until both positions hold a nonzero X. After a first sighting
        // OldPosition is still unset, so the first velocity comes on the next frame event.
        if (OldPosition.X == 0) { return; }
        if (CurrentPosition.X == 0) { return; }

        Windows.Kinect.CameraSpacePoint velocity = calculateDerivative(OldPosition, CurrentPosition);
        if (KalmanV.getZ() != 0)     // If filter has been initialized
        {
            // Filtering shifts Current into Old. The seeding branch below writes only
            // CurrentVelocity and leaves OldVelocity as it was.
            velocity = KalmanV.FilterAndUpdate(velocity);
            OldVelocity = CurrentVelocity;
            CurrentVelocity = velocity;
        }
        else
        {
            KalmanV.setWithCameraSpacePoint(velocity);
            KalmanV.setQ(VelocityPredictionUncertainty);
            KalmanV.setR(VelocitySensorUncertainty);
            CurrentVelocity = velocity;
        }
    }
    
    public void TrackAndUpdateAcceleration()
    {
        if (JointIsLost()) { return; }
        // No zero check here. Acceleration runs on every update of a tracked joint, using whatever
        // the Old and Current velocities hold.
        Windows.Kinect.CameraSpacePoint acceleration = calculateDerivative(OldVelocity, CurrentVelocity);
        if (KalmanA.getZ() != 0)     // If filter has been initialized
        {
            acceleration = KalmanA.FilterAndUpdate(acceleration);
            OldAcceleration = CurrentAcceleration;
            CurrentAcceleration = acceleration;
        }
        else
        {
            KalmanA.setWithCameraSpacePoint(acceleration);
            KalmanA.setQ(AccelerationPredictionUncertainty);
            KalmanA.setR(AccelerationSensorUncertainty);
            CurrentAcceleration = acceleration;
        }
    }

    //
    //  Display Value Update Methods
    //
    public void UpdateDisplayValues()
    {
        // The frame handler calls this after TrackAndUpdate, so each window sample is this frame's
        // filtered value.
        if (JointIsLost()) { return; }
        UpdateDisplayedPosition();
        UpdateDisplayedVelocity();
        UpdateDisplayedAcceleration();
        UpdateDisplayedMomentum();
    }

    public void UpdateDisplayedPosition()
    {
        positionFramecount++;

        // Running mean, avg = (avg·(n−1) + x)/n. For samples 1.0, 1.2 and 1.4 the average goes
        // 1.0, then (1.0·1+1.2)/2 = 1.1, then (1.1·2+1.4)/3 = 1.2.
        AveragedPosition = CSPMethods.multiply(AveragedPosition, (positionFramecount - 1));
        AveragedPosition = CSPMethods.add(AveragedPosition, CurrentPosition);
        AveragedPosition = CSPMethods.divide(AveragedPosition, positionFramecount);

        // Publishes the finished window and starts a new one. The next call multiplies the average
        // by a count of 0, so the value seeded here is replaced by that call's sample.
        if(positionFramecount % PositionUpdateRate == 0)
        {
            DisplayedPosition = AveragedPosition;
            AveragedPosition = CurrentPosition;
            positionFramecount = 0;
        }
    }

    public void UpdateDisplayedVelocity()
    {
        velocityFramecount++;

        // Same windowed mean as position, applied to CurrentVelocity with a window of
        // VelocityUpdateRate.
        AveragedVelocity = CSPMethods.multiply(AveragedVelocity, (velocityFramecount - 1));
        AveragedVelocity = CSPMethods.add(AveragedVelocity, CurrentVelocity);
        AveragedVelocity = CSPMethods.divide(AveragedVelocity, velocityFramecount);

        if (velocityFramecount % VelocityUpdateRate == 0)
        {
            DisplayedVelocity = AveragedVelocity;
            AveragedVelocity = CurrentVelocity;
            velocityFramecount = 0;
        }
    }

    private void UpdateDisplayedAcceleration()
    {
        accelerationFramecount++;

        // Same windowed mean, applied to CurrentAcceleration with a window of
        // AccelerationUpdateRate.
        AveragedAcceleration = CSPMethods.multiply(AveragedAcceleration, (accelerationFramecount - 1));
        AveragedAcceleration = CSPMethods.add(AveragedAcceleration, CurrentAcceleration);
        AveragedAcceleration = CSPMethods.divide(AveragedAcceleration, accelerationFramecount);

        if (accelerationFramecount % AccelerationUpdateRate == 0)
        {
            DisplayedAcceleration = AveragedAcceleration;
            AveragedAcceleration = CurrentAcceleration;
            accelerationFramecount = 0;
        }
    }

    private void UpdateDisplayedMomentum()
    {
        momentumFramecount++;

        AveragedMomentum = CSPMethods.multiply(AveragedMomentum, (momentumFramecount - 1));
        // Momentum sample = CurrentVelocity·Mass; with Mass 2 and a velocity X of 0.6, the sample
        // X is 1.2.
        AveragedMomentum = CSPMethods.add(AveragedMomentum, CSPMethods.multiply(CurrentVelocity, Mass));
        AveragedMomentum = CSPMethods.divide(AveragedMomentum, momentumFramecount);

        if (momentumFramecount % MomentumUpdateRate == 0)
        {
            DisplayedMomentum = AveragedMomentum;
            AveragedMomentum = CSPMethods.multiply(CurrentVelocity, Mass);
            momentumFramecount = 0;
        }
    }


    // Event Handler Methods
    public void MultiSourceFrameUpdate(object sender, MultiSourceFrameArrivedEventArgs e)
    {
        // PlayerRecognizer publishes the chosen body's slot in BodyList, or -1 when no player is
        // chosen.
        int playerIndex = PlayerRecognizer.playerIndex;
        Body body = null;
        if (playerIndex == -1) { return; }
        if (lastUpdate == Time.time) { return; }

        if (PlayerRecognizer._bodyManager != null && PlayerRecognizer._bodyManager.BodyList != null)
        {
            Body[] bodies = PlayerRecognizer._bodyManager.BodyList;
            // The index is bounds-checked because the body list and the player index are kept
            // separately.
            if (0 <= playerIndex && playerIndex < bodies.Length && bodies[playerIndex] != null)
            {
                body = bodies[playerIndex];
            }
        }

        // The body is dropped when it is no longer tracked. The joint's own state is
        // checked next, in TrackAndUpdate.
        if (body == null || !body.IsTracked) { return; }
        // Joint is copied before the tracking-state check in TrackAndUpdate, so a joint that has
        // dropped out is detected on this frame.
        Joint = body.Joints[JointType];

        TrackAndUpdate();
        UpdateDisplayValues();
        lastUpdate = Time.time;
    }

    // Enable and Disable Reader Methods
    public void BeginMultiSourceFrameUpdates()
    {
        // _sensor and _reader come from the base class. If the sensor is not open or there is no
        // reader, nothing is attached and this is not retried later.
        if (_sensor != null && _sensor.IsOpen && _reader != null)
        {
            _reader.MultiSourceFrameArrived += MultiSourceFrameUpdate;
        }
    }

    public void StopMultiSourceFrameUpdates()
    {
        if (_sensor != null && _sensor.IsOpen && _reader != null)
        {
            // Detaches only under the same conditions that attaching required.
            _reader.MultiSourceFrameArrived -= MultiSourceFrameUpdate;
        }
    }

    // Utility Methods
    private CameraSpacePoint calculateDerivative(CameraSpacePoint camPoint1, CameraSpacePoint camPoint2)
    {
        // Worked example: X going from 0.50 to 0.52 with FPS 30 gives (0.52−0.50)·30 = 0.6 per
        // second.
        CameraSpacePoint returnPoint = CSPMethods.subtract(camPoint2, camPoint1);
        returnPoint = CSPMethods.multiply(returnPoint, FPS);
        return returnPoint;
    }

    public bool JointIsLost()
    {
        // An Inferred joint does not count as lost; only NotTracked halts updates.
        return (Joint.TrackingState == TrackingState.NotTracked);
    }

    /// <summary>
    /// Enabling and disabling the component attaches and detaches the frame handler, so a disabled
    /// joint receives no frame events.
    /// </summary>
    private void OnEnable()
    {
        BeginMultiSourceFrameUpdates();
    }

    private void OnDisable()
    {
        StopMultiSourceFrameUpdates();
    }

    public void EnableJoint()
    {
        // When the parent hierarchy is active, activating the object runs OnEnable, which attaches
        // the frame handler.
        if (gameObject.activeSelf == false)
            gameObject.SetActive(true);
    }

    public void DisableJoint()
    {
        // Deactivating the object runs OnDisable, which detaches the handler.
        if (gameObject.activeSelf == true)
            gameObject.SetActive(false);
    }
    
    // Update is called once per frame
    void Update () {
    }

}
