/*
 * Represents one operation in PascalCase JSON, with client, sales and document fields and the
 * projects that belong to it as full ProjectDto objects. Deserializing an operation therefore also
 * builds every nested project, with its locale and other nested objects.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia
{
    public class OperationDto
    {
        [JsonProperty("BillingAddress")]
        public String BillingAddress { get; set; }

        /// <summary>
        /// ClientAccountId and SalesRepresentativeId are non-nullable ints, so a JSON null for
        /// either throws.
        /// </summary>
        [JsonProperty("ClientAccountId")]
        public int ClientAccountId { get; set; }

        [JsonProperty("ClientCallDate")]
        public DateTime? ClientCallDate { get; set; }

        [JsonProperty("ClientInternalReference")]
        public String ClientInternalReference { get; set; }

        [JsonProperty("ClientValidationDate")]
        public DateTime? ClientValidationDate { get; set; }

        [JsonProperty("CreatedAt")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("DeletedAt")]
        public DateTime? DeletedAt { get; set; }

        [JsonProperty("Document")]
        public String Document { get; set; }

        [JsonProperty("DocumentGeneratedAt")]
        public DateTime? DocumentGeneratedAt { get; set; }

        [JsonProperty("Id")]
        public int Id { get; set; }

        /// <summary>
        /// Local is a non-nullable bool here, while ProjectDto declares it nullable, so a JSON null
        /// throws for an operation.
        /// </summary>
        [JsonProperty("Local")]
        public Boolean Local { get; set; }

        [JsonProperty("Locale")]
        public LocaleDto Locale { get; set; }

        [JsonProperty("OperationName")]
        public String OperationName { get; set; }

        [JsonProperty("OrderFormUrl")]
        public String OrderFormUrl { get; set; }

        [JsonProperty("OrderReceptionDate")]
        public DateTime? OrderReceptionDate { get; set; }

        [JsonProperty("Photo")]
        public String Photo { get; set; }

        /// <summary>
        /// With no initializer, an absent or null "Projects" key leaves this list null, not empty,
        /// so check it before iterating.
        /// </summary>
        [JsonProperty("Projects")]
        public List<ProjectDto> Projects { get; set; }

        [JsonProperty("QuotationUrl")]
        public String QuotationUrl { get; set; }

        [JsonProperty("Reference")]
        public String Reference { get; set; }

        [JsonProperty("SalesComment")]
        public String SalesComment { get; set; }

        [JsonProperty("SalesRepresentativeId")]
        public int SalesRepresentativeId { get; set; }

        [JsonProperty("ShippingAddress")]
        public String ShippingAddress { get; set; }

        [JsonProperty("SubscriptionFormUrl")]
        public String SubscriptionFormUrl { get; set; }

        /// <summary>
        /// TotalAmount is nullable, so a missing amount stays null instead of reading as 0.
        /// </summary>
        [JsonProperty("TotalAmount")]
        public Double? TotalAmount { get; set; }
    }
}
