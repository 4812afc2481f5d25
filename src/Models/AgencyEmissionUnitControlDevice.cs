
/*
 * Links a control device to a control approach with a sequence number, storing both the ids and
 * the loaded objects; SetContext derives a validation label from the linked device.
 */
namespace Eltatra.Models
{
    public abstract class EntityControlDevice : BaseIdentityModel
    {
        private ControlDeviceModel _controlDevice;
        /// <summary>
        /// This id and the Approach object, like ControlDeviceId and ControlDevice, are set
        /// independently, and nothing here keeps them in step.
        /// </summary>
        private int _controlApproachId;
        private ControlApproach _approach;
        private int _sequenceNumber;
        private int _controlDeviceId;

        #region Client Properties
        public virtual ControlDeviceModel ControlDevice
        {
            get { return _controlDevice; }
            set { _controlDevice = value; }
        }

        public virtual int ControlApproachId
        {
            get { return _controlApproachId; }
            set { _controlApproachId = value; }
        }

        public virtual ControlApproach Approach
        {
            get { return _approach; }
            set { _approach = value; }
        }

        public virtual int SequenceNumber
        {
            get { return _sequenceNumber; }
            set { _sequenceNumber = value; }
        }

        public virtual int ControlDeviceId
        {
            get { return _controlDeviceId; }
            set { _controlDeviceId = value; }
        }
        #endregion

        public EntityControlDevice()
        {
        }

        public override void SetContext(string parentContext)
        {
            // With no device attached the method does nothing, and ValidationContxt keeps its
            // earlier value.
            if (ControlDevice != null)
            {
                // This call must run before the next line reads the device's label; for parent "A"
                // and device label "B" the result is "A B".
                ControlDevice.SetContext(parentContext);
                ValidationContxt = string.Format("{0} {1}", parentContext, ControlDevice.ValidationContxt);
            }
        }

    }

    public class AgencyEmissionUnitControlDevice : EntityControlDevice
    {
    }
}
