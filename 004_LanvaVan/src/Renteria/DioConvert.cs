namespace LanvaVan.Renteria
{
    public class DioGroupConvert
    {
        public enum DIO_CONNECTOR
        {
            DIO_P1 = 1,
            DIO_P2 = 2,
            DIO_P3 = 3
        }
        
        /// <summary>
        /// Any value other than P1 and P3 maps to DIO_P2.
        /// </summary>
        public static DIO_CONNECTOR ToAdk(DioGroup group)
        {
            if (group == DioGroup.P1)
                return DIO_CONNECTOR.DIO_P1;
            else if (group == DioGroup.P3)
                return DIO_CONNECTOR.DIO_P3;
            else
                return DIO_CONNECTOR.DIO_P2;
        }

        /// <summary>
        /// The reverse mapping has the same fallback: every connector code other than DIO_P1 and
        /// DIO_P3, including undefined ones, becomes P2.
        /// </summary>
        public static DioGroup ToNet(DIO_CONNECTOR connector)
        {
            if (connector == DIO_CONNECTOR.DIO_P1)
                return DioGroup.P1;
            else if (connector == DIO_CONNECTOR.DIO_P3)
                return DioGroup.P3;
            else
                return DioGroup.P2;
        }
    }

    public class DioPortDirectionConvert
    {
        public enum DIO_PORT_DIRECTION
        {
            DIO_INPUT = 1,
            DIO_OUTPUT = 2
        }
        
        /// <summary>
        /// Anything that is not Input is sent as DIO_OUTPUT. The firmware codes start at 1, not 0,
        /// so a raw cast from DioPortDirection would not match them.
        /// </summary>
        public static DIO_PORT_DIRECTION ToAdk(DioPortDirection direction)
        {
            if (direction == DioPortDirection.Input)
                return DIO_PORT_DIRECTION.DIO_INPUT;
            else
                return DIO_PORT_DIRECTION.DIO_OUTPUT;
        }

        public static DioPortDirection ToNet(DIO_PORT_DIRECTION direction)
        {
            if (direction == DIO_PORT_DIRECTION.DIO_INPUT)
                return DioPortDirection.Input;
            else
                return DioPortDirection.Output;
        }
    }
}
