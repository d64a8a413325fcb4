/*
 * Tests each mapper against the same sample order. SimpleMapper needs no setup. OrderMapper gets
 * its Guid and DateTime conversions from an AutoMapper configuration. The paired AssertMapped
 * overloads check the DTO text and the read-back domain values. The tests also cover how each
 * mapper handles empty or bad text.
 */
using System;
using System.Linq;
using AutoMapper;
using Common.Data.DTO;
using Common.Mapper;
using Common.Mapper.Support;
using Common.Support.Extensions;
using Xunit;

namespace Common.Tests
{
    public class Order
    {
        public Guid Id { get; set; }
        public DateTime Placed { get; set; }
        public string Name { get; set; }
    }

    public class OrderDTO
    {
        public string Id { get; set; }
        public string Placed { get; set; }
        public string Name { get; set; }
    }

    public class OrderMapper : BaseDTOMapper<Order, OrderDTO>
    {
        /// <summary>
        /// The conversions are registered along with the two type maps, so members of type Guid and
        /// DateTime map to and from string in both directions.
        /// </summary>
        public OrderMapper() : base(new MapperConfiguration(cfg =>
        {
            GuidMapping.Configure(cfg);
            cfg.CreateMap<DateTime, string>().ConvertUsing<DateTimeToStringConverter>();
            cfg.CreateMap<string, DateTime>().ConvertUsing<StringToDateTimeConverter>();
            cfg.CreateMap<Order, OrderDTO>();
            cfg.CreateMap<OrderDTO, Order>();
        }))
        {
        }
    }

    public class MapperTests
    {
        readonly Order _order = new Order { Id = Guid.NewGuid(), Placed = new DateTime(2026, 12, 13, 9, 30, 0), Name = "Sample" };

        void AssertMapped(OrderDTO dto)
        {
            Assert.Equal(_order.Id.ToString(), dto.Id);
            // Placed must come out in the standardized round-trip text form, not in a
            // culture-dependent one.
            Assert.Equal(_order.Placed.ToStandardizedString(), dto.Placed);
            Assert.Equal(_order.Name, dto.Name);
        }

        void AssertMapped(Order order)
        {
            Assert.Equal(_order.Id, order.Id);
            Assert.Equal(_order.Placed, order.Placed);
            Assert.Equal(_order.Name, order.Name);
        }

        [Fact]
        public void SimpleMapperMapsOneAndManyBothWays()
        {
            var mapper = new SimpleMapper<Order, OrderDTO>();

            var dto = mapper.MapToDTO(_order);
            AssertMapped(dto);
            AssertMapped(mapper.MapToDomain(dto));
            AssertMapped(mapper.MapToDomain(mapper.MapToDTO(new[] { _order })).Single());
        }

        [Fact]
        public void SimpleMapperReadsBadDateSilentlyAndEmptyIdAsEmpty()
        {
            // SimpleMapper is lenient: an empty Id becomes Guid.Empty, and unreadable date text
            // becomes DateTime.MinValue instead of throwing.
            var order = new SimpleMapper<Order, OrderDTO>().MapToDomain(new OrderDTO { Id = "", Placed = "bad" });

            Assert.Equal(Guid.Empty, order.Id);
            Assert.Equal(DateTime.MinValue, order.Placed);
        }

        [Fact]
        public void BaseDTOMapperMapsOneAndManyBothWaysAndRefusesBadDate()
        {
            IDTOMapper<Order, OrderDTO> mapper = new OrderMapper();

            var dto = mapper.MapToDTO(_order);
            AssertMapped(dto);
            AssertMapped(mapper.MapToDomain(dto));
            AssertMapped(mapper.MapToDomain(mapper.MapToDTO(new[] { _order })).Single());

            // With OrderMapper, empty date text gives MinValue, but text that cannot be read
            // throws AutoMapperMappingException, unlike SimpleMapper.
            Assert.Equal(DateTime.MinValue, mapper.MapToDomain(new OrderDTO { Id = dto.Id, Placed = "" }).Placed);
            Assert.Throws<AutoMapperMappingException>(() => mapper.MapToDomain(new OrderDTO { Id = dto.Id, Placed = "bad" }));
        }

        [Fact]
        public void GuidDTOMapperMapsBothWaysAndRefusesEmptyId()
        {
            var mapper = new GuidDTOMapper();
            var id = Guid.NewGuid();

            Assert.Equal(id.ToString(), mapper.MapToDTOID(id));
            Assert.Equal(id, mapper.MapToDomainID(id.ToString()));
            // An empty identifier is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => mapper.MapToDomainID(""));
        }
    }
}
