/*
 * Thirteen attachment categories numbered 1 through 13 without gaps; zero is unnamed, so an
 * uninitialised value matches none of them.
 */
namespace Brabenia.TimeCard.EntityFramework
{

    public enum AttachmentType
    {
        DriversLicence = 1,
        Certificate = 2,
        Other = 3,
        Application = 4,
        Protocol = 5,
        SalaryInformation = 6,
        EmployeeInformation = 7,
        CertificateOfDisability = 8,
        Qualification = 9,
        Transcript = 10,
        InsuranceDocument = 11,
        ContractDocument = 12,
        GeneralCertification = 13,
    }
}
