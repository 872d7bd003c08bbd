/*
 * Keeps the QBD_Config given to its constructor in a private field.
 */
using RT2_5.Models;

namespace RT_QbDesktopLink.QBDesktopClasses
{
    public class QBD_Connector
    {
        private QBD_Config _qbConfig;

        public QBD_Connector(QBD_Config qbConfig)
        {
            _qbConfig = qbConfig;
        }
    }
}
