// FieldConfigurationStatus is the other name of RegistrationStatus.
global using FieldConfigurationStatus = Brirolin.Shared.Models.RegistrationStatus;
