/*
 * An exception that carries an event severity and category along with its message and inner
 * exception. SPIBase.SPI_ErrAttach builds these and reads the severity back from an inner one.
 */
using System;

namespace SPIStdBaseLib
{
    public class SPIException : Exception
    {
        public SPIBase.EventSeverity EventSeverity { get; }
        public SPIBase.EventCategory EventCategory { get; }

        public SPIException(string Message
            , SPIBase.EventSeverity EventSeverity
            , SPIBase.EventCategory EventCategory
            , Exception InnerException)
            : base(Message, InnerException)
        {
            this.EventSeverity = EventSeverity;
            this.EventCategory = EventCategory;
        }
    }
}
