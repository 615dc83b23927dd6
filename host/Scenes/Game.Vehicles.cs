using GUIEx;
using UnityEngine;

namespace Host
{
    /// <summary>Vehicles: the player at the wheel with the hook's UI, the vehicle list (the depot that sells
    /// and spawns them, with one prefab of each kind, its vehicle folder and two spawn lots), the placed
    /// vehicles (reach stacker, straddle carrier and forklift in the folder, the crane linked to the rail
    /// terminal), the driving camera's view targets and the yard the wheels stand on.</summary>
    public sealed partial class GameScene
    {
        private void BuildVehicles()
        {
            Make.Object("PlayerController").AddComponent<PlayerController>();
            Make.Object("ViewTargetList").AddComponent<ViewTargetList>();
            HookUI hookUI = Make.Object("HookUI").AddComponent<HookUI>();
            hookUI.targetScreen = new GUIStyle { fixedWidth = 256f, fixedHeight = 64f, padding = new RectOffset(8, 8, 8, 8) };
            hookUI.targetMarker = Make.Texture("target_marker", 240, 48);

            // The yard (Street) a little above the terrain (Ground): the wheels ray down onto them.
            Make.Box(Make.Object("Yard", null, new Vector3(900f, -0.4f, 40f)), new Vector3(200f, 1f, 140f), "Street");

            GameObject depot = Make.Object("VehicleList", null, new Vector3(900f, 0f, -20f));
            VehicleList vehicleList = depot.AddComponent<VehicleList>();
            vehicleList.description = new BuildingDescription { locaId = "Vehicles", icon = Make.Texture("icon_vehicles", 40, 40) };
            Transform folder = Make.Object("Vehicles").transform;
            vehicleList.vehicleFolder = folder;
            for (int i = 0; i < 2; i++)
            {
                GameObject lot = Make.Object("Lot" + i, depot.transform, depot.transform.position + new Vector3(8f * i - 4f, 0f, 0f));
                Make.Box(lot, new Vector3(5f, 4f, 8f)).isTrigger = true;
                lot.AddComponent<SpawnTrigger>();
            }

            VehicleControl crane = Crane();
            VehicleControl reacher = Reacher();
            VehicleControl carrier = SaddleCarrier();
            VehicleControl forklift = Forklift();
            vehicleList.availableVehicles = new[] { crane, reacher, carrier, forklift };

            Place(reacher, folder, new Vector3(850f, 0f, 30f));
            Place(carrier, folder, new Vector3(862f, 0f, 30f));
            Place(forklift, folder, new Vector3(878f, 0f, 30f));
            Storage railTerminal = storages.Find(s => s.type == Storage.Type.Transshipment);
            railTerminal.linkedVehicles = new[] { Place(crane, railTerminal.transform, railTerminal.transform.position) };

            // The warehouse's first stack is a rack the forklift works in: a trigger on the Rack layer around
            // its 3 x 2 x 2 slots, deep enough that the fork leaves a container before it leaves the rack.
            Transform stack = storages.Find(s => s.type == Storage.Type.Warehouse).transform.FindChild("Stack1");
            GameObject rack = Make.Object("Rack", stack, stack.position);
            BoxCollider rackBox = Make.Box(rack, new Vector3(9f, 5.6f, 17f), "Rack");
            rackBox.center = new Vector3(3f, 2.7f, 3.5f);
            rackBox.isTrigger = true;
            rack.AddComponent<RackTrigger>().stackHolder = stack.GetComponent<StackHolder>();
        }

        private static VehicleControl Place(VehicleControl prefab, Transform parent, Vector3 position)
        {
            VehicleControl vehicle = (VehicleControl)Object.Instantiate(prefab);
            vehicle.name = prefab.name;
            vehicle.transform.parent = parent;
            vehicle.transform.position = position;
            return vehicle;
        }

        /// <summary>Gantry crane: the gantry runs along x on its rails, the cabin along the bridge (z), the hook
        /// up and down; the hook turned a quarter as its rotationOffset expects.</summary>
        private VehicleControl Crane()
        {
            GameObject root = Body("Crane", new Vector3(0f, 13f, 0f), new Vector3(4f, 2f, 20f), true);
            CraneControl crane = root.AddComponent<CraneControl>();
            Describe(crane, "Crane", 0, 0);
            Rigidbody gantry;
            crane.craneMove = Part("Gantry", root.transform, Vector3.zero, root.GetComponent<Rigidbody>(), 0, 10f, out gantry);
            Rigidbody cabin;
            crane.cabinMove = Part("Cabin", gantry.transform, new Vector3(0f, 12f, 0f), gantry, 2, 8f, out cabin);
            Rigidbody hook;
            crane.hookMove = Part("Hook", cabin.transform, new Vector3(0f, 6f, 0f), cabin, 1, 6f, out hook);
            Hook(root, hook);
            return crane;
        }

        /// <summary>Reach stacker: the boom rises (rotator) and extends (extractor), the spreader turns (hand)
        /// and shifts sideways (side); the hand keeps the spreader level with the boom.</summary>
        private VehicleControl Reacher()
        {
            GameObject root = Body("Reacher", new Vector3(0f, 1.5f, 0f), new Vector3(3f, 3f, 6f), false);
            ReacherControl reacher = root.AddComponent<ReacherControl>();
            Describe(reacher, "Reacher", 30000, 150);
            Wheels(reacher);
            Rigidbody boom, extension, spreader, side;
            reacher.rotator = Part("Boom", root.transform, new Vector3(0f, 3f, 0f), root.GetComponent<Rigidbody>(), 3, 60f, out boom);
            reacher.extractor = Part("BoomExtension", boom.transform, new Vector3(0f, 3f, 4f), boom, 2, 3f, out extension);
            reacher.hand = Part("Spreader", extension.transform, new Vector3(0f, 3f, 6f), extension, 4, 90f, out spreader);
            reacher.side = Part("SpreaderSide", spreader.transform, new Vector3(0f, 3f, 6f), spreader, 0, 1f, out side);
            GameObject hand = Make.Object("Hand", extension.transform, new Vector3(0f, 3f, 6f));
            hand.AddComponent<HingeJoint>().connectedBody = extension;
            hand.AddComponent<ReacherHand>().armTransform = boom.transform;
            Hook(root, side);
            return reacher;
        }

        /// <summary>Straddle carrier: the hook between its legs goes up and down and shifts sideways; it takes
        /// the 40 ft containers, which the train brings.</summary>
        private VehicleControl SaddleCarrier()
        {
            GameObject root = Body("SaddleCarrier", new Vector3(0f, 5f, 0f), new Vector3(4f, 1f, 8f), false);
            SaddleCarrierControl carrier = root.AddComponent<SaddleCarrierControl>();
            Describe(carrier, "SaddleCarrier", 40000, 200);
            Wheels(carrier);
            Rigidbody lift, shift;
            carrier.hookUpDown = Part("HookLift", root.transform, new Vector3(0f, 4f, 0f), root.GetComponent<Rigidbody>(), 1, 3f, out lift);
            carrier.hookLeftRight = Part("HookShift", lift.transform, new Vector3(0f, 4f, 0f), lift, 0, 0.5f, out shift);
            Hook(root, shift);
            shift.GetComponent<ContainerHook>().containerType = dry40;
            return carrier;
        }

        /// <summary>Forklift: the mast tilts, its two stages lift the carriage; the fork is a trigger with a
        /// kinematic body, so it takes what enters it.</summary>
        private static VehicleControl Forklift()
        {
            GameObject root = Body("Forklifter", new Vector3(0f, 1f, 0f), new Vector3(2f, 2f, 3f), false);
            ForklifterControl forklift = root.AddComponent<ForklifterControl>();
            Describe(forklift, "Forklifter", 15000, 80);
            Wheels(forklift);
            Rigidbody tilt, stage1, stage2;
            forklift.forkTilt = Part("Mast", root.transform, new Vector3(0f, 1f, 2f), root.GetComponent<Rigidbody>(), 3, 10f, out tilt);
            forklift.forkLift = Part("MastStage", tilt.transform, new Vector3(0f, 1f, 2f), tilt, 1, 1.5f, out stage1);
            forklift.forkLift2 = Part("Carriage", stage1.transform, new Vector3(0f, 0.2f, 2.5f), stage1, 1, 1.5f, out stage2);
            GameObject fork = Make.Object("Fork", stage2.transform, new Vector3(0f, 0.2f, 3.5f));
            Make.Box(fork, new Vector3(1.5f, 0.2f, 2f)).isTrigger = true;
            fork.AddComponent<Rigidbody>().isKinematic = true;
            fork.AddComponent<ContainerFork>().stillageHighlight = Highlight(root);
            return forklift;
        }

        /// <summary>A vehicle's root at the origin (built as a template): body and picking box on the Vehicle
        /// layer, camera and view markers, lights and the help pictures.</summary>
        private static GameObject Body(string name, Vector3 boxCenter, Vector3 boxSize, bool kinematic)
        {
            GameObject root = Make.Prefab(Make.Object(name));
            root.AddComponent<Rigidbody>().isKinematic = kinematic;
            Make.Box(root, boxSize, "Vehicle").center = boxCenter;
            Make.Object("FPS_Camera", root.transform, boxCenter + new Vector3(0f, 1f, 0f));
            Make.Object("TPS_Camera", root.transform, boxCenter + new Vector3(0f, 6f, -12f)).transform.LookAt(boxCenter, Vector3.up);
            Make.Object("FPS_Target", root.transform, boxCenter + new Vector3(0f, 0f, 6f));
            GameObject lights = Make.Object("Lights", root.transform, boxCenter);
            lights.AddComponent<LightControl>();
            lights.AddComponent<Light>();
            root.AddComponent<VehicleHelp>().helpPictures = new[] { Make.Texture("help_" + name, 480, 320) };
            return root;
        }

        private static void Describe(VehicleControl vehicle, string locaId, int cost, int dailyCost)
        {
            vehicle.description = new VehicleDescription { locaId = locaId, icon = Make.Texture("icon_" + locaId, 40, 40) };
            vehicle.portrait = Make.Texture("portrait_" + locaId, 128, 128);
            vehicle.cost = cost;
            vehicle.dailyCost = dailyCost;
            vehicle.damageSound = Make.Clip("crash", 1f);
            vehicle.canBeResetted = cost > 0;
        }

        /// <summary>Four wheel colliders, the front pair steering and the rear pair driving, each with its
        /// mesh (WheelConnection), and WheelMotion for the wheel physics: full torque speeds the body up at
        /// 8/s² to a top speed of about 8.</summary>
        private static void Wheels(WheelVehicleControl vehicle)
        {
            WheelCollider[] wheels = new WheelCollider[4];
            for (int i = 0; i < 4; i++)
            {
                Vector3 position = new Vector3(i % 2 == 0 ? -1f : 1f, 0.5f, i < 2 ? 1.5f : -1.5f);
                GameObject wheel = Make.Object("Wheel" + i, vehicle.transform, position);
                wheel.layer = LayerMask.NameToLayer("Vehicle");
                wheels[i] = wheel.AddComponent<WheelCollider>();
                Make.Object("WheelMesh" + i, vehicle.transform, position).AddComponent<WheelConnection>().wheel = wheels[i];
            }
            vehicle.steeringWheels = new[] { wheels[0], wheels[1] };
            vehicle.motorizedWheels = new[] { wheels[2], wheels[3] };
            vehicle.maxTorque = 200f;
            vehicle.torqueChange = 400f;
            vehicle.maxSteer = 30f;
            vehicle.estimatedTopSpeed = 8f;
            Rigidbody body = vehicle.GetComponent<Rigidbody>();
            body.mass = 100f;
            body.drag = 1f;
            vehicle.gameObject.AddComponent<WheelMotion>();
        }

        /// <summary>A moving part: a body jointed to its carrier, limited along one axis (0-2 linear x, y, z
        /// up to ±limit; 3 angular x from -limit/6 up to limit; 4 angular y ±limit), at rest where it is put,
        /// as a Unity joint is configured in the scene's pose.</summary>
        private static Vehicle.ComponentControl Part(string name, Transform parent, Vector3 position, Rigidbody carrier,
            int axis, float limit, out Rigidbody body)
        {
            GameObject go = Make.Object(name, parent, position);
            body = go.AddComponent<Rigidbody>();
            ConfigurableJoint joint = go.AddComponent<ConfigurableJoint>();
            joint.connectedBody = carrier;
            joint.connectedAnchor = carrier.transform.InverseTransformPoint(position);
            joint.linearLimit.limit = limit;
            switch (axis)
            {
                case 0: joint.xMotion = ConfigurableJointMotion.Limited; break;
                case 1: joint.yMotion = ConfigurableJointMotion.Limited; break;
                case 2: joint.zMotion = ConfigurableJointMotion.Limited; break;
                case 3:
                    joint.angularXMotion = ConfigurableJointMotion.Limited;
                    joint.lowAngularXLimit.limit = -limit / 6f;
                    joint.highAngularXLimit.limit = limit;
                    break;
                default:
                    joint.angularYMotion = ConfigurableJointMotion.Limited;
                    joint.angularYLimit.limit = limit;
                    break;
            }
            return new Vehicle.ComponentControl { joint = joint };
        }

        /// <summary>The hook on the last part's body, turned a quarter; its origin is where a held container's
        /// floor centre hangs. It takes the 20 ft containers.</summary>
        private void Hook(GameObject root, Rigidbody body)
        {
            body.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
            ContainerHook hook = body.gameObject.AddComponent<ContainerHook>();
            hook.referencedBody = body;
            hook.containerType = dry20;
            hook.stillageHighlight = Highlight(root);
        }

        /// <summary>The target slot's highlight: a tinted box, shown by the connector.</summary>
        private static GameObject Highlight(GameObject root)
        {
            GameObject highlight = Make.Object(root.name + "Highlight", root.transform);
            Make.Renderer(highlight, "Particles/Additive");
            highlight.SetActive(false);
            return highlight;
        }
    }
}
