/*
 * Round-trips the setup interface's XML types through their serializers, checks that bad input
 * gives null or an empty string instead of an exception, and pins down the statuses made by
 * SetupStatusFactory and the messages of the container exceptions. The object-array asserts
 * compare boxed values, so literal suffixes such as 5L and 7u must match the property types or the
 * comparison fails.
 */
using System;
using System.IO;
using DTMSetup.BoHelper.BOinterface;
using DTMSetup.BoHelper.XML;
using DTMSetup.BoHelper.XML.Features;
using DTMSetup.BoHelper.XML.Properties;
using DTMSetup.BoHelper.XML.Status;
using ZenbeFen.SetupTooling.BoHelper.Exceptions;
using ZenbeFen.SetupTooling.BoHelper.Extensions;
using Xunit;

namespace DTMSetup.Tests
{
    public class SerializerTests
    {
        [Fact]
        public void SerialisersRoundTrip()
        {
            var list = new FeatureList
            {
                Feature = new[]
                {
                    new FeatureListFeature
                    {
                        Name = "Core",
                        FeatureItem = new[]
                        {
                            new PackagePropertiesType { Version = new VersionType { Major = 1, Minor = 2 }, State = PackageStateType.available, NewState = PackageStateType.activated, NewStateSpecified = true, PackedSize = 5 },
                            new PackagePropertiesType { Version = new VersionType { Major = 1 }, State = PackageStateType.activated, NewState = PackageStateType.deployed, DeployedSize = 7 },
                        }
                    }
                },
                Summary = new FeatureListSummary { TotalDiskSpace = -5, NumberOfPackagesToRemove = 1 }
            };

            // Serialize yields XML text and Deserialize reads it back into a new object graph, so
            // every checked field must survive both directions.
            FeatureList back = FeatureListSerializer.Deserialize( FeatureListSerializer.Serialize( list ) );
            Assert.Equal( "Core", back.Feature[ 0 ].Name );
            Assert.Equal( new object[] { 2, PackageStateType.activated, true, 5L }, new object[] { back.Feature[ 0 ].FeatureItem[ 0 ].Version.Minor, back.Feature[ 0 ].FeatureItem[ 0 ].NewState, back.Feature[ 0 ].FeatureItem[ 0 ].NewStateSpecified, back.Feature[ 0 ].FeatureItem[ 0 ].PackedSize } );
            // The second item never sets NewStateSpecified, and the round trip must keep it false.
            Assert.False( back.Feature[ 0 ].FeatureItem[ 1 ].NewStateSpecified );
            // A negative total disk space must also survive unchanged.
            Assert.Equal( -5, back.Summary.TotalDiskSpace );

            var notification = NotificationSerializer.Deserialize( NotificationSerializer.Serialize( new Notification { Feature = "Core", Version = new VersionType { Build = 3 }, State = PackageStateType.deployed } ) );
            Assert.Equal( new object[] { "Core", 3, PackageStateType.deployed }, new object[] { notification.Feature, notification.Version.Build, notification.State } );

            // BuildContainerProperty returns XML text that PropertySerializer reads back as a
            // ContainerProperties, with the name and value in its first entry.
            var property = PropertySerializer.Deserialize( PropertyHelper.BuildContainerProperty( "INSTALLDIR", "/opt" ) ).Properties[ 0 ];
            Assert.Equal( new[] { "INSTALLDIR", "/opt" }, new[] { property.Name, property.Value } );
            Assert.NotEmpty( PropertySerializer.Serialize( new ContainerProperties { Properties = new[] { property } } ) );

            // The status is written by the generic BOSerialiser and read by SetupStatusSerializer,
            // so both must agree on the XML shape, including the nested InnerException.
            var status = SetupStatusSerializer.Deserialize( BOSerialiser.SerialiseObject( new SetupStatus { StatusCode = 7, Classification = StatusType.Warning, InnerException = new BaseExceptionType { Message = "inner" } } ) );
            Assert.Equal( new object[] { 7u, StatusType.Warning, "inner" }, new object[] { status.StatusCode, status.Classification, status.InnerException.Message } );
        }

        [Fact]
        public void BadInputGivesNullOrEmpty()
        {
            // Malformed XML, empty text, null and a wrong root element all give null; serializing
            // null gives an empty string.
            Assert.Null( FeatureListSerializer.Deserialize( "<FeatureList" ) );
            Assert.Null( NotificationSerializer.Deserialize( string.Empty ) );
            Assert.Null( PropertySerializer.Deserialize( null ) );
            Assert.Null( SetupStatusSerializer.Deserialize( "<Other/>" ) );
            Assert.Equal( string.Empty, FeatureListSerializer.Serialize( null ) );
            Assert.Equal( string.Empty, NotificationSerializer.Serialize( null ) );
            Assert.Equal( string.Empty, PropertySerializer.Serialize( null ) );
        }

        [Fact]
        public void FactoryMakesStatuses()
        {
            // An exception becomes an Error status with code 14 and the exception's message; Error
            // keeps the code and text it is given, and Success has code 0.
            SetupStatus fromException = SetupStatusFactory.CreateFromException( new InvalidOperationException( "broken" ) );
            SetupStatus error = SetupStatusFactory.Error( 5u, "no list" );

            Assert.Equal( new object[] { StatusType.Error, 14u, "broken" }, new object[] { fromException.Classification, fromException.StatusCode, fromException.Message } );
            Assert.Equal( new object[] { StatusType.Error, 5u, "no list" }, new object[] { error.Classification, error.StatusCode, error.Message } );
            Assert.Equal( new object[] { StatusType.Success, 0u }, new object[] { SetupStatusFactory.Success.Classification, SetupStatusFactory.Success.StatusCode } );
        }

        [Fact]
        public void ExceptionMessagesNameTheFunction()
        {
            SetupStatus status = SetupStatusFactory.Error( 5u, "no list" );
            var inner = new IOException( "disk" );

            // The message is built as the area, then "Container function '<name>' aborted due to
            // error!", a line "Error Message:", and the text of the status or inner exception;
            // with neither given, that last part is empty.
            var fromStatus = new ContainerInitializationException( status );
            var fromInner = new ContainerInitializationException( inner );
            ContainerException update = new ContainerUpdateException();

            Assert.Equal( "Feature Selection: Container function 'Initialize' aborted due to error!\r\nError Message:\r\nno list", fromStatus.Message );
            // The status and inner exception are kept as the very same objects.
            Assert.Same( status, fromStatus.Status );
            Assert.EndsWith( "'Initialize' aborted due to error!\r\nError Message:\r\ndisk", fromInner.Message );
            Assert.Same( inner, fromInner.InnerException );
            // ContainerUpdateException uses the Overview area and the SetFeatureList function, and
            // can be used as a ContainerException.
            Assert.Equal( "Overview: Container function 'SetFeatureList' aborted due to error!\r\nError Message:\r\n", update.Message );
        }
    }
}
